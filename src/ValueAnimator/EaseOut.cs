/*
 * Sine ease-out, sin(t·π/2): fast start, slow finish, 0→0, 1→1.
 */
using UnityEngine;

namespace ValueAnimator
{
	public class EaseOut : IAnimatorCurve
	{
		public float process(float time)
		{
			time = Mathf.Sin( time * Mathf.PI * 0.5f );
			return time;
		}
	}
}
