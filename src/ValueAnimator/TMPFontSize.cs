/*
 * Lerps a TextMeshPro text's font size toward a target. start activates the object, then reads
 * TMP_Text and its current size; without the component, proccess does nothing.
 */
using TMPro;
using UnityEngine;

namespace ValueAnimator
{
	public class TMPFontSize : Value
	{
		public float target;
		public float original;

		private TMP_Text text;

		public TMPFontSize(float target) {
			this.target = target;
		}

		public override void proccess(Data context)
		{
			if(text != null) {
				text.fontSize = Mathf.Lerp(original, target, context.progress);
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
			original = text != null ? text.fontSize : target;
		}
	}
}
