/*
 * Serializable data for one guide step: an optional gate, events fired on show and on end, and an
 * optional button whose click is simulated when the step is performed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Beldera.Guide
{
	[System.Serializable]
	public class GuideStep
	{
		public string name;

		public GuideCondition waitFor;
		public UnityEvent onShow;
		public UnityEvent onEnd;
		public UnityEvent onCancel;
		public Button buttonToPerform;

		public bool canStartFrom;

		public void Show()
		{
			onShow.Invoke();
		}

		public void Perform()
		{
			onEnd.Invoke();
			if (buttonToPerform != null)
				buttonToPerform.onClick.Invoke();
		}

		public override string ToString()
		{
			return name ?? string.Empty;
		}
	}
}
