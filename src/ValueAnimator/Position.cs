/*
 * Lerps the world position from the value captured in start toward the target, activating the
 * object first; because the start point is fixed, moving a parent does not change the path.
 */
using UnityEngine;

namespace ValueAnimator
{
	/**
	 * Move object linearly
	 */
	public class Position : Value
	{
		private Vector3 target;

		private Vector3 original;
		private Transform tr;

		public Position(Vector3 value)
		{
			this.target = value;
		}

		public override void proccess(Data context)
		{
			tr.position = Vector3.Lerp(original, target, context.progress);
		}

		public override void end(Data context)
		{
		}

		public override void start(Data context)
		{
			tr = context.tr.GetComponent<Transform>();
			if (context.tr.gameObject.activeSelf == false)
				context.tr.gameObject.SetActive(true);
			original = tr.position;
		}
	}
}
