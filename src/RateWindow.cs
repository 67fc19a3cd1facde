/*
 * Records a star rating as a custom event and in PersistData. For askForReviewFrom stars or more,
 * it asks the player to rate in the target platform's store, and the player's choice is sent as
 * another event.
 */
using System.Collections.Generic;
using Beldera.Persist;
using Confirmator;
using UnityEngine;
using Beldera.Gameserver;
using Beldera.Common;

public class RateWindow : MonoBehaviour  {
	public int askForReviewFrom = 4;
	public string playstoreLink = "market://details?id=YOUR_PACKAGE_ID";
	public string appstoreLink = "itms-apps://itunes.apple.com/app/idYOUR_APP_ID";

	public void Start(){
	}

	public void Rate(int starCount){
		API.CustomEvent("user_rate", new Dictionary<string, object>() {
			{"reserved", starCount}
		});

		PersistData.Instance.Set("userRate", starCount);

		// With the default of 4, ratings of 4 and 5 get the prompt.
		if(starCount >= askForReviewFrom){
			ConfirmationManager.instance.Confirm("Thank you for rate!",
			"Happy you like the game! Could you please rate it on {0}?|" + (ApplicationUtil.TargetPlatform == RuntimePlatform.Android ? "Play store" : "App Store"),
			"Not now", "Yes, I'll rate",
			() => {
				Application.OpenURL(ApplicationUtil.TargetPlatform == RuntimePlatform.Android ? playstoreLink : appstoreLink);
				API.CustomEvent("user_rate_publish", new Dictionary<string, object>() {
					{"reserved", starCount}
				});
			},
			() => {
				API.CustomEvent("user_rate_not_publish", new Dictionary<string, object>() {
					{"reserved", starCount}
				});
			});
		}

		// Runs for every rating, whichever branch was taken.
		Popup.PopupWindow.instance.Hide();
	}
}
