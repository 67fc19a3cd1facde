/*
 * Lerps local scale from the value read on the first processed frame to the target. start
 * activates an inactive object only for a non-zero target, so shrinking to zero leaves a hidden
 * object hidden.
 */
using UnityEngine;

namespace ValueAnimator
{
	/**
	 * scale of the object
	 */
	public class Scale : Value
	{
		public Vector3 original;
		public Vector3 target;

		public Scale(Vector3 target) {
			this.target = target;
		}

		public override void proccess(Data context)
		{
			if(!inited) {
				original = context.tr.localScale;
				inited = true;
			}
			context.tr.localScale = Vector3.Lerp(original, target, context.progress);
		}

		public override void end(Data context)
		{
		}

		public override void start(Data context)
		{
			if(target != Vector3.zero)
				if(context.tr.gameObject.activeSelf == false)
					context.tr.gameObject.SetActive(true);
		}
	}
}
