/*
 * Lerps a RectTransform's sizeDelta from its value on the first processed frame to the target.
 * start activates an inactive object only for a non-zero target, and the cast requires a
 * RectTransform.
 */
using UnityEngine;

namespace ValueAnimator
{
	public class Size : Value
	{
		public Vector2 original;
		public Vector2 target;

		RectTransform tr;

		public Size(Vector2 target) {
			this.target = target;
		}

		public override void proccess(Data context)
		{
			if(!inited) {
				tr = (RectTransform)context.tr;
				original = tr.sizeDelta;
				inited = true;
			}

			tr.sizeDelta = Vector2.Lerp(original, target, context.progress);
		}

		public override void end(Data context)
		{
		}

		public override void start(Data context)
		{
			if(target != Vector2.zero)
				if(context.tr.gameObject.activeSelf == false)
					context.tr.gameObject.SetActive(true);
		}
	}
}
