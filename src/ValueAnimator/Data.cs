using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

namespace ValueAnimator
{
	/// <summary>
	/// Per-run state of one animation: elapsed time, duration, eased progress, and the pending
	/// callback.
	/// </summary>
	public class Data
	{
		/// <summary>
		/// Elapsed time since the animation was added. It counts up from 0.
		/// </summary>
		public float time;
		/// <summary>
		/// The duration. process compares time against it.
		/// </summary>
		public float duration;
		/**
		 * A function that is executed after the process of this animation is finished
		 */
		public Action action;

		/**
		 * Time scale in which you want to invoke callback function
		 */
		public float actionTimeNormalised;

		/**
		 * If the act function has been invoked yet
		 */
		public bool actionInvoked;

		/**
		 * Target transform which you want to animate
		 */
		public Transform tr;
		public Value data;

		/**
		 * If this is true it will disable processing of another animatio of the same value on the same transform
		 * For Example if there are two valAnimation which are animating to different positions and they both
		 * have set this flag to true then only the second one will be executed
		 */
		public bool disableProccess;
		/// <summary>
		/// Eased value of linearProgress after clamping to 0..1. Values use it for interpolation.
		/// </summary>
		public float progress;
		/// <summary>
		/// time / duration, unclamped.
		/// </summary>
		public float linearProgress;

		public IAnimatorCurve curve;
		public TimeType timeType;

		public Data(Transform tr, Value data, float time, Action action, float actionTimeNormalised, IAnimatorCurve curve, TimeType timeType) {
			// Durations under 1 ms are treated as instant: both time and duration become 1, so the
			// first process call finishes the run at full progress.
			if(time < 0.001) {
				this.duration = this.time = 1f;
			}
			else {
				this.duration = time;
			}
			this.tr = tr;
			this.data = data;
			this.action = action;
			this.actionTimeNormalised = actionTimeNormalised;
			this.timeType = timeType;
			// With no callback, it is marked as already invoked, so process never calls a null
			// action.
			if(action == null) {
				actionInvoked = true;
			}

			if(curve == null) {
				this.curve = AnimatorCurve.Linear;
			}
			else {
				this.curve = curve;
			}

			// start runs inside the constructor, so Values may activate objects or capture
			// originals before the first frame.
			data.start(this);
		}

		/**
		 * Returns true if this animation is in process
		 */
		public bool process(float deltaTime) {
			time += deltaTime;
			// With an instant duration (time and duration both 1), this already exceeds 1 on the
			// first frame.
			linearProgress = time / duration;
			// Clamping keeps curve input within 0..1 even when a frame overshoots the duration.
			progress = this.curve.process(Mathf.Clamp01(linearProgress));
			if(time > duration) {
				// Overshoot is forced above 1, so a callback time of exactly 1 still fires on the
				// final frame.
				linearProgress = 1.01f;
			}

			if(disableProccess == false)
				data.proccess(this);

			// The callback fires once, on the first frame at or past actionTimeNormalised. It is
			// checked after the value has been applied.
			if(!actionInvoked && linearProgress >= actionTimeNormalised) {
				actionInvoked = true;
				action.Invoke();
			}

			// Returns false on the frame time reaches the duration. That frame was still
			// processed.
			return time < duration;
		}

		/**
		 * Called when animation is finished
		 */
		public void end() {
			data.end(this);
		}
	}
}
