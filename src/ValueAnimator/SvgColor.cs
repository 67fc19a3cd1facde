/*
 * Fades an SVGImage's color from the color read on the first processed frame to a target. start
 * only activates the object; without an SVGImage, original becomes target and no color is written.
 */
using UnityEngine;
using SVGImporter;

namespace ValueAnimator
{
	public class SvgColor : Value
	{
		public Color original;
		public Color target;

		private SVGImage svg;

		public SvgColor(Color target) {
			this.target = target;
		}

		public override void proccess(Data context)
		{
			if(!inited) {
				svg = context.tr.GetComponent<SVGImage>();
				if(svg != null) {
					original = svg.color;
				}
				else {
					original = target;
				}
				inited = true;
			}
			if(svg != null) {
				svg.color = Color.Lerp(original, target, context.progress);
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
