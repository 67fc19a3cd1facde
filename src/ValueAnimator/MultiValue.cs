/*
 * Passes start, proccess and end to each child value in array order. All children share one Data
 * context, so they see the same transform, progress and curve.
 */
using UnityEngine;

namespace ValueAnimator
{
	/**
	 * Execute multiple animations aat one
	 */
	public class MultiValue : Value
	{
		public Value[] values;

		public MultiValue(params Value[] values)
		{
			this.values = values;
		}

		public override void proccess(Data context)
		{
			for(int i = 0;
			    i < values.Length;
			    i++) {
				values[i].proccess(context);
			}
		}

		public override void start(Data context)
		{
			for(int i = 0;
				i < values.Length;
				i++) {
				values[i].start(context);
			}
		}

		public override void end(Data context)
		{
			for(int i = 0;
				i < values.Length;
				i++) {
				values[i].end(context);
			}
		}
	}
}
