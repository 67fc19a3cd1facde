/*
 * A Scale variant using LerpUnclamped, so curve values outside 0 to 1 overshoot past the original
 * or target scale.
 */
using UnityEngine;

namespace ValueAnimator {
	public class ScaleUnclamped : Scale {
		public ScaleUnclamped(Vector3 target) : base(target) {
		}

		public override void proccess(Data context) {
			if(!inited) {
				original = context.tr.localScale;
				inited = true;
			}
			context.tr.localScale = Vector3.LerpUnclamped(original, target, context.progress);
		}
	}
}
