/*
 * Adapts a Unity AnimationCurve to IAnimatorCurve by evaluating the curve at the given time.
 */
using UnityEngine;

namespace ValueAnimator {
	public class CustomAnimationCurve: IAnimatorCurve {
		AnimationCurve curve;

		public CustomAnimationCurve(AnimationCurve curve) {
			this.curve = curve;
		}

		public float process(float time) {
			return curve.Evaluate(time);
		}
	}
}
