/*
 * Moves a RectTransform's anchorMin and anchorMax from the values read on the first processed
 * frame toward fixed targets, by the context's progress; the target must be a RectTransform or the
 * cast throws.
 */
using UnityEngine;

namespace ValueAnimator
{
	public class Anchors : Value
	{
		RectTransform tr;

		private Vector2 originalMin, originalMax;
		private Vector2 targetMin, targetMax;

		public Anchors(Vector2 anchorMin, Vector2 anchorMax)
		{
			this.targetMax = anchorMax;
			this.targetMin = anchorMin;
		}

		public override void proccess(Data context)
		{
			if(!inited) {
				tr = (RectTransform)context.tr;
				originalMax = tr.anchorMax;
				originalMin = tr.anchorMin;
				inited = true;
			}
			tr.anchorMax = Vector2.Lerp(originalMax, targetMax, context.progress);
			tr.anchorMin = Vector2.Lerp(originalMin, targetMin, context.progress);
		}
	}
}
