/*
 * Invokes the actions UnityEvent when GameserverManager reports a sign-in or sign-out that matches
 * eventToWatch. Handlers are attached in Awake and removed in OnDestroy, so they still fire while
 * the component is disabled.
 */
using Beldera.Gameserver;
using UnityEngine;
using UnityEngine.Events;

namespace Beldera.Gameserver {
	public class GameserverEventTrigger : MonoBehaviour {
		public Actions eventToWatch;
		public UnityEvent actions = new UnityEvent();

		void Awake(){
			GameserverManager.OnSignedIn += OnSignedIn;
			GameserverManager.OnSignedOut += OnSignedOut;
		}

		void OnDestroy() {
			GameserverManager.OnSignedIn -= OnSignedIn;
			GameserverManager.OnSignedOut -= OnSignedOut;
		}

		public void OnSignedIn(Platform platform){
			// Each Actions value pairs with one platform, and the GoogleCenter values pair with
			// Platform.GameService.
			if((eventToWatch == Actions.OnSignedInFacebook && platform == Platform.Facebook)
			   || (eventToWatch == Actions.OnSignedInGoogleCenter && platform == Platform.GameService))
				actions.Invoke();
		}
		public void OnSignedOut(Platform platform){
			if((eventToWatch == Actions.OnSignedOutFacebook && platform == Platform.Facebook)
			   || (eventToWatch == Actions.OnSignedOutGoogleCenter && platform == Platform.GameService))
				actions.Invoke();
		}

		public enum Actions {
			OnSignedInFacebook,
			OnSignedOutFacebook,
			OnSignedInGoogleCenter,
			OnSignedOutGoogleCenter,
		}
	}
}
