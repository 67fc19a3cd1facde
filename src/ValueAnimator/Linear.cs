/*
 * Identity curve: progress passes through unchanged, giving uniform motion.
 */
using UnityEngine;

namespace ValueAnimator
{
	public class Linear : IAnimatorCurve
	{
		public float process(float time)
		{
			return time;
		}
	}
}
