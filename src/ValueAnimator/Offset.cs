/*
 * Lerps a RectTransform's offsetMin and offsetMax from the values captured in start toward fixed
 * targets. The transform must be a RectTransform or the cast in start throws, and an inactive
 * object is not activated.
 */
using UnityEngine;

namespace ValueAnimator {
	/**
	 * Size of the object declared on RenctTransform
	 */
	public class Offset : Value {
		RectTransform tr;

		private Vector2 originalMin, originalMax;
		private Vector2 targetMin, targetMax;

		public Offset(Vector2 offsetMin, Vector2 offsetMax) {
			this.targetMax = offsetMax;
			this.targetMin = offsetMin;
		}

		public override void proccess(Data context) {
			tr.offsetMax = Vector2.Lerp(originalMax, targetMax, context.progress);
			tr.offsetMin = Vector2.Lerp(originalMin, targetMin, context.progress);
		}

		public override void start(Data context) {
			tr = (RectTransform)context.tr;
			originalMax = tr.offsetMax;
			originalMin = tr.offsetMin;
		}
	}
}
