/*
 * Lerps a CanvasGroup's alpha from its value at start toward the target. The CanvasGroup is looked
 * up once in start and used without a check in proccess, so the target object needs one.
 */
using UnityEngine;

namespace ValueAnimator
{
	/**
	 * Opacity of a group which is defined by CanvasGroup component
	 */
	public class GroupOpacity : Value
	{
		private float target;
		private float original;

		private CanvasGroup group;

		public GroupOpacity(float value)
		{
			this.target = value;
		}

		public override void proccess(Data context)
		{
			group.alpha = Mathf.Lerp(original, target, context.progress);
		}

		public override void end(Data context)
		{
		}

		public override void start(Data context)
		{
			group = context.tr.GetComponent<CanvasGroup>();
			if (context.tr.gameObject.activeSelf == false)
				context.tr.gameObject.SetActive(true);
			original = group.alpha;
		}

	}
}
