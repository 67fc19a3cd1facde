/*
 * Lerps a RectTransform's localPosition from its value at start toward the target; the Vector2
 * target has z = 0, so local z is also driven to 0. start activates an inactive object first.
 */
using UnityEngine;

namespace ValueAnimator
{
	/**
	 * Position delta of the object
	 */
	public class DeltaPosition : Value
	{
		private Vector3 target;
		private Vector3 original;
		private RectTransform tr;

		public DeltaPosition(Vector2 value)
		{
			this.target = value;
		}

		public override void proccess(Data context)
		{
			tr.localPosition = Vector3.Lerp(original, target, context.progress);
		}

		public override void end(Data context)
		{
		}

		public override void start(Data context)
		{
			tr = context.tr.GetComponent<RectTransform>();
			if (context.tr.gameObject.activeSelf == false)
				context.tr.gameObject.SetActive(true);
			original = tr.localPosition;
		}

	}
}
