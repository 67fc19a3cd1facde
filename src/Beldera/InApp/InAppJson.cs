using UnityEngine;
using UnityEngine.SceneManagement;

namespace Beldera.InApp
{
	/// <summary>
	/// What an in-app purchase has brought, as shown in its popup.
	/// </summary>
	public class InAppJson
	{
		public int gestureUnlock;

		/// <summary>
		/// The popup of that name in the active scene, found also while it is hidden; null when
		/// the scene has none.
		/// </summary>
		public static GameObject getPopup(string name)
		{
			foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
			{
				foreach (InAppGui gui in root.GetComponentsInChildren<InAppGui>(true))
				{
					if (gui.name == name)
					{
						return gui.gameObject;
					}
				}
			}
			return null;
		}

		public void ApplyToPopup(InAppGui gui)
		{
			if (gestureUnlock != 0)
			{
				gui.description.SetTranslatedText("Gesture {0} unlocked|" + gestureUnlock);
			}
		}
	}
}
