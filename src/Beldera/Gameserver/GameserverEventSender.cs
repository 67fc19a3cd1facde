/*
 * Sends a custom event named eventName whose body maps eventBodyKey to the given string.
 */
using Beldera.Gameserver;
using UnityEngine;

namespace Beldera.Gameserver {
	public class GameserverEventSender : MonoBehaviour {
		public string eventName;
		public string eventBodyKey;

		public void SentCustomEvent(string value){
			API.CustomEvent(eventName, new System.Collections.Generic.Dictionary<string, object> { { eventBodyKey, value } });
		}
	}
}
