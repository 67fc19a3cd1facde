using Beldera.Gameserver;
using UnityEngine;

namespace Beldera.Gameserver {
	public class GameserverEventSender : MonoBehaviour {
		public string eventName;
		public string eventBodyKey;

		public void SentCustomEvent(string value){
		}
	}
}
