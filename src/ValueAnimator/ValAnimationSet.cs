/*
 * Holds named ValAnimations and starts them by name on one shared ValAnimator; every entry whose
 * name matches runs, so duplicate names all play.
 */
using UnityEngine;
using AdvancedInspector;
using PridaVia;

namespace ValueAnimator
{
	public class ValAnimationSet : MonoBehaviour
	{
		public ValAnimator animator;
		public ValAnimation[] animations;

		[AdvancedInspector.Group("Debug")]
		public string debugInvokeName;
		[AdvancedInspector.Group("Debug")]
		public Transform debugTransformOverride;

		public void Invoke(string animationName) {
			Invoke(animationName, null, -1);
		}

		public void Invoke(string animationName, Transform overrideTarget, float time = -1) {
			for (int i = 0; i < animations.Length; i++) {
				if(animations[i].name.Equals(animationName))
					animations[i].Invoke(animator, overrideTarget, time);
			}
		}

		/// <summary>
		/// Setting each initValue to None makes its getValue return null, which turns off the
		/// initial-value step in ValAnimation.Invoke.
		/// </summary>
		[Inspect]
		public void resetInitInAllAnimations() {
			foreach (ValAnimation animation in animations) {
				animation.initValue.attribute = Attribute.None;
			}
		}

		[Inspect]
		[Group("Debug")]
		public void debugInvoke() {
			Invoke(debugInvokeName, debugTransformOverride);
		}
	}
}
