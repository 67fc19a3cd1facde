/*
 * Inspector-callable relay that forwards perform requests to every registered GuideManager and
 * logs an error when none exist; with PerformStep, each manager decides by step name whether to
 * advance.
 */
using UnityEngine;

namespace Beldera.Guide
{
	public class GuideOperations : MonoBehaviour
	{
		public void PerfowmActual()
		{
			if (GuideManager.instances.Count == 0)
			{
				Debug.LogError("GuideManager not found in scene.");
				return;
			}
			for (int i = 0; i < GuideManager.instances.Count; i++)
				GuideManager.instances[i].PerformActual();
		}

		public void PerformStep(string name)
		{
			if (GuideManager.instances.Count == 0)
			{
				Debug.LogError("GuideManager not found in scene.");
				return;
			}
			for (int i = 0; i < GuideManager.instances.Count; i++)
				GuideManager.instances[i].PerformStep(name);
		}
	}
}
