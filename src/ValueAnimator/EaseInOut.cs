/*
 * Smoothstep t²(3 − 2t): slow at both ends, 0.5 maps to 0.5.
 */
using UnityEngine;

namespace ValueAnimator
{
	public class EaseInOut : IAnimatorCurve
	{
		public float process(float time)
		{
			time = time * time * (3f - 2f * time);
			return time;
		}
	}
}
