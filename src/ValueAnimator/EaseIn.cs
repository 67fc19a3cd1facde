/*
 * Cosine ease-in, 1 − cos(t·π/2): slow start, 0→0, 1→1.
 */
using UnityEngine;

namespace ValueAnimator
{
	public class EaseIn : IAnimatorCurve
	{
		public float process(float time)
		{
			time = 1f - Mathf.Cos(time * Mathf.PI * 0.5f );
			return time;
		}
	}
}
