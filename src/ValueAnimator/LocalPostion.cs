/*
 * Lerps the local position, axis by axis, from the value captured in start toward a target. start
 * also activates an inactive object before reading that position.
 */
using UnityEngine;

namespace ValueAnimator
{
	/**
	 * position of the object in local space
	 */
	public class LocalPostion : Value
	{
		private Vector3 target;
		private Vector3 original;
		private Transform tr;
		private bool ignoreX;
		private bool ignoreY;
		private bool ignoreZ;

		public LocalPostion(Vector3 value, bool ignoreX = false, bool ignoreY = false, bool ignoreZ = false)
		{
			this.target = value;
			this.ignoreX = ignoreX;
			this.ignoreY = ignoreY;
			this.ignoreZ = ignoreZ;
		}

		public override void proccess(Data context)
		{
			// An ignored axis is rewritten with its current value, so it stays wherever other code
			// puts it; with ignoreY and a target of (1,5,0), only x and z move.
			tr.localPosition = new Vector3(!ignoreX ? Mathf.Lerp(original.x, target.x, context.progress) : tr.localPosition.x,
				!ignoreY ? Mathf.Lerp(original.y, target.y, context.progress) : tr.localPosition.y,
				!ignoreZ ? Mathf.Lerp(original.z, target.z, context.progress) : tr.localPosition.z
			);
		}

		public override void end(Data context)
		{
		}

		public override void start(Data context)
		{
			tr = context.tr.GetComponent<Transform>();
			if (context.tr.gameObject.activeSelf == false)
				context.tr.gameObject.SetActive(true);
			original = tr.localPosition;
		}
	
	}
}
