/*
 * Fades a UI Graphic's color from the color read on the first processed frame to a target. start
 * only activates the object; with no Graphic found, original is set to target and nothing is
 * written.
 */
using UnityEngine.UI;
using UnityEngine;

namespace ValueAnimator
{
	public class GraphicColor : Value
	{
		public Color original;
		public Color target;

		private Graphic graphic;

		public GraphicColor(Color target) {
			this.target = target;
		}

		public override void proccess(Data context)
		{
			if(!inited) {
				graphic = context.tr.GetComponent<Graphic>();
				if(graphic != null) {
					original = graphic.color;
				}
				else {
					original = target;
				}
				inited = true;
			}
			if(graphic != null) {
				graphic.color = Color.Lerp(original, target, context.progress);
			}
		}

		public override void end(Data context)
		{
		}

		public override void start(Data context)
		{
			if (context.tr.gameObject.activeSelf == false)
				context.tr.gameObject.SetActive(true);
		}
	}
}
