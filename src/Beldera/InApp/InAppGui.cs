using TMPro;
using UnityEngine;

namespace Beldera.InApp
{
	/// <summary>
	/// A popup that announces what an in-app purchase has brought; InAppJson fills it.
	/// </summary>
	public class InAppGui : MonoBehaviour
	{
		public TMP_Text description;
	}
}
