/*
 * Fades a TextMeshPro text's color to a target. start activates the object before looking up
 * TMP_Text and records its color; without that component, proccess writes nothing.
 */
using TMPro;
using UnityEngine;

namespace ValueAnimator
{
	public class TMPColor : Value
	{
		public Color original;
		public Color target;

		private TMP_Text text;

		public TMPColor(Color target) {
			this.target = target;
		}

		public override void proccess(Data context)
		{
			if(text != null) {
				text.color = Color.Lerp(original, target, context.progress);
			}
		}

		public override void end(Data context)
		{
		}

		public override void start(Data context)
		{
			if (context.tr.gameObject.activeSelf == false)
				context.tr.gameObject.SetActive(true);
			
			text = context.tr.GetComponent<TMP_Text>();
			original = text != null ? text.color : target;
		}
	}
}
