/*
 * Maps AnimatorCurveList values to shared curve instances that all callers reuse. getCurve checks
 * EaseIn, EaseInOut, EaseOut and Linear in turn, and any other value, including values added to
 * the list later, falls through to SmoothestEaseInOut.
 */
using UnityEngine;

namespace ValueAnimator{
    public class AnimatorCurve {
        public static IAnimatorCurve Linear = new Linear();
        public static IAnimatorCurve EaseIn = new EaseIn();
        public static IAnimatorCurve EaseOut = new EaseOut();
        public static IAnimatorCurve EaseInOut = new EaseInOut();
        public static IAnimatorCurve SmoothestEaseInOut = new SmoothestEaseInOut();

        public static IAnimatorCurve getCurve(AnimatorCurveList curve) {
            if (curve == AnimatorCurveList.EaseIn) return EaseIn;
            if (curve == AnimatorCurveList.EaseInOut) return EaseInOut;
            if (curve == AnimatorCurveList.EaseOut) return EaseOut;
            if (curve == AnimatorCurveList.Linear) return Linear;
            return SmoothestEaseInOut;
        }
    }
}
