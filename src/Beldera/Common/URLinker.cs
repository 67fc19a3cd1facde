/*
 * Opens a caller-given URL through Unity's Application.OpenURL; Start is empty.
 */
using UnityEngine;

namespace Beldera.Common{
	public class URLinker : MonoBehaviour {
		// Use this for initialization
		void Start () {
		
		}

		public void openUrl (string url) {
			Application.OpenURL(url);
		}
	
	}

}
