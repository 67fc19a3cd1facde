/*
 * Triggers every animation named in the animations array, in array order, on the ValAnimationSet
 * passed to Invoke.
 */
using System;
using System.Collections.Generic;

namespace ValueAnimator
{
	public class AnimationCombiner
	{
		public String[] animations;
		private List<ValAnimation> toInvoke = new List<ValAnimation>();
		public AnimationCombiner()
		{
		}

		public void Invoke(ValAnimationSet set) {
			toInvoke.Clear();
			for (int i = 0; i < animations.Length; i++) {
				set.Invoke(animations[i]);
			}
		}
	}
}
