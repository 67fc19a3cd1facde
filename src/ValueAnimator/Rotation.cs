/*
 * Lerps local Euler angles component by component, unclamped, so overshooting curves rotate past
 * the target; going from 350 to 10 degrees turns 340 degrees backward rather than 20 forward.
 */
using UnityEngine;

namespace ValueAnimator {
	/**
	 * rotation of the object in local space
	 */
public class Rotation : Value {
		private Vector3 target;
		private Vector3 original;
		private Transform tr;

		public Rotation(Vector3 value) {
			this.target = value;
		}

		public override void proccess(Data context) {
			tr.localEulerAngles = Vector3.LerpUnclamped(original, target, context.progress);
		}

		public override void end(Data context) {
		}

		public override void start(Data context) {
			tr = context.tr.GetComponent<Transform>();
			if (context.tr.gameObject.activeSelf == false)
				context.tr.gameObject.SetActive(true);
			original = tr.localEulerAngles;
		}

	}
}
