using Beldera.Gameserver;
using UnityEngine;
using UnityEngine.Events;

namespace Beldera.Gameserver {
	public class GameserverEventTrigger : MonoBehaviour {
		public Actions eventToWatch;
		public UnityEvent actions = new UnityEvent();

		void Awake(){
		}

		void OnDestroy() {
		}

		public void OnSignedIn(Platform platform){
		}
		public void OnSignedOut(Platform platform){
		}

		/// <summary>
		/// Which sign-in or sign-out event this trigger watches.
		/// </summary>
		public enum Actions {
			OnSignedInFacebook,
			OnSignedOutFacebook,
			OnSignedInGoogleCenter,
			OnSignedOutGoogleCenter,
		}
	}
}
