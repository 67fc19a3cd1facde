/*
 * Shows or hides its own GameObject depending on whether the platform is in
 * GameserverManager.platform and reports CanBeAuthorised; showIfSigned chooses which state is
 * visible. It rechecks on enable, on parent change and on each sign-in or sign-out.
 */
using Beldera.Gameserver;
using UnityEngine;

namespace Beldera.Gameserver {
public class PlatformStatusEnabler : MonoBehaviour {
	public Platform platform;
	public bool showIfSigned = true;
	bool inited = false;

	void Awake(){
		init();
	}

	void init() {
		// Keeps the handlers from being added twice, since Awake, OnEnable and parent changes all
		// call init.
		if(inited)
			return;
		GameserverManager.OnSignedIn += OnStatusChanged;
		GameserverManager.OnSignedOut += OnStatusChanged;
		inited = true;
	}

	void OnDestroy(){
		GameserverManager.OnSignedIn -= OnStatusChanged;
		GameserverManager.OnSignedOut -= OnStatusChanged;
	}

	void OnTransformParentChanged() {
		init();
		CheckStatus();
	}

	void OnEnable() {
		init();
		CheckStatus();
	}

	public void CheckStatus(){
		var isSigned = GameserverManager.platform.ContainsKey(platform) && GameserverManager.platform[platform].CanBeAuthorised();
		if(isSigned){
		    gameObject.SetActive(showIfSigned);
		}else{
			gameObject.SetActive(!showIfSigned);
		}
	}

	public void OnStatusChanged(Platform pl){
		CheckStatus();
	}
}
}
