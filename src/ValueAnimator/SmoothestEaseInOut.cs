/*
 * The curve 6t⁵ − 15t⁴ + 10t³: it maps 0 to 0, 0.5 to 0.5 and 1 to 1, with zero slope and
 * curvature at both ends.
 */
using UnityEngine;

namespace ValueAnimator{
    public class SmoothestEaseInOut:IAnimatorCurve {
        public SmoothestEaseInOut() {

        }

        public float process(float time) {
            time = time * time * time * (time * (6f * time - 15f) + 10f);
            return time;
        }
    }
}
