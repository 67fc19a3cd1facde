using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Invokes an animation when enabling
/// </summary>
namespace ValueAnimator
{
	/// <summary>
	/// Plays a named animation from a ValAnimationSet each time this object is enabled, optionally
	/// after a delay.
	/// </summary>
	public class ValAnimateOnEnable : MonoBehaviour
	{
		// Reference to animator
		public ValAnimationSet animator;

		public string animation;

		/**
		 *  Use this transform as a target
		 */
		public bool overrideTransform;
		public bool useUnscaledDeltaTime;
		public float delay;
		/**
		 * Will be invoked when object is enabled
		 */
		public UnityEvent onEnableActions = new UnityEvent();

		/**
		 * Will be invoked before animation starts
		 */
		public UnityEvent beforeStartActions = new UnityEvent();

		public void OnEnable()
		{
			onEnableActions.Invoke();
			// Approximately keeps tiny float delays on the immediate path.
			if (Mathf.Approximately(delay, 0)) {
				StartAnimation();
			}
			else {
				// Clears pending Invoke calls from an earlier enable, so rapid re-enabling does
				// not stack starts. It does not cancel delays queued through Invoker.
				CancelInvoke();
				if (useUnscaledDeltaTime) {
					// The real-time path keeps the delay running when Time.timeScale is 0.
					Invoker.InvokeDelayed(() => StartAnimation(), delay, global::TimeType.RealTime);
				}
				else {
					// Invoke is called by method name, so renaming StartAnimation breaks this path
					// silently.
					Invoke("StartAnimation", delay);
				}
			}
		}

		private void StartAnimation()
		{
			beforeStartActions.Invoke();
			if(overrideTransform) {
				// Retargets the set's animation onto this object instead of its configured target.
				animator.Invoke(animation, transform);
			}
			else {
				animator.Invoke(animation);
			}
		}
	}
}
