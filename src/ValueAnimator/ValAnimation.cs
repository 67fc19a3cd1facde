/*
 * Serializable description of one named animation: its target, duration, curve choice, an optional
 * initial value and a callback. Invoke applies the initial value instantly, then hands the main
 * value and the wrapped callback to the ValAnimator.
 */
using UnityEngine;
using AdvancedInspector;
using System;
using PridaVia;
using UnityEngine.Events;

namespace ValueAnimator
{
	[Serializable]
	public class ValAnimation
	{
		public string name;
		public Transform target;
		public float duration;
		public UnityEvent callback;
		[AdvancedInspector.Inspect("inspectCallbackTime")]
		public float normalisedCallbackTime;
		public AnimationValue initValue;
		public AnimatorCurveList curve;
		[AdvancedInspector.Inspect("inspectCustom")]
		[SerializeField] public AnimationCurve customCurve;

		public AnimationValue value = new AnimationValue();

		public TimeType timeType = TimeType.RealTime;

		bool inspectCustom() {
			return curve == AnimatorCurveList.Custom;
		}

		bool inspectCallbackTime() {
			return  callback != null && callback.GetPersistentEventCount() != 0;
		}

		public override string ToString(){
			return name+" > "+(target == null ? "SELECT TARGET" : target.name);
		}

		public void Invoke(ValAnimator animator, Transform overrideTarget = null, float time = -1){
			if(animator != null) {
				Action action = delegate {
					this.callback.Invoke();
				};

				Transform trans = (overrideTarget != null ? overrideTarget : target);
				if(initValue.getValue() != null) {
					// A zero time makes Data use a duration of 1. Forcing progress to 1 and
					// processing once jumps straight to the initial value before the main
					// animation reads its start.
					Data d = new Data(trans, initValue.getValue(), 0, null, 0, AnimatorCurve.Linear, TimeType.RealTime);
					d.progress = 1;
					d.data.proccess(d);
				}
				// Outside Play mode the duration passed is 0. A negative time falls back to
				// normalisedCallbackTime, and Custom uses the inspector AnimationCurve.
				animator.addAnimation(trans, value.getValue(), !Application.isPlaying ? 0 : duration, action, time < 0 ? normalisedCallbackTime : time, (curve != AnimatorCurveList.Custom ? AnimatorCurve.getCurve(curve) : new CustomAnimationCurve(customCurve)), timeType);
			}
			else {
				CLogger.LogErrorFormat<ValAnimator>("ValAnimation {0} doesn't have animator assigned. Please assign one of these {1}", name, ValAnimator.getInstances());
			}
		}
	}
}
