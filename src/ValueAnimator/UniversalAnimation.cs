/*
 * Calls a caller-supplied function every frame with the Data context, whose progress already has
 * the curve applied; start and end do nothing.
 */
using System;
using UnityEngine;

namespace ValueAnimator
{
	public class UniversalAnimation : Value
	{
		private float target;
		private float original;

		private Action<Data> procesFunction;

		public UniversalAnimation(Action<Data> procesFunction)
		{
			this.procesFunction = procesFunction;
		}

		public override void proccess(Data context)
		{
			procesFunction(context);
		}

		public override void end(Data context)
		{
		}

		public override void start(Data context)
		{
		}
	}
}
