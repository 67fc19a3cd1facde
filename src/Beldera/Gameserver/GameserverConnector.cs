/*
 * Debug helpers around the leaderboard API. They add a score to leaderboardKey, either a given one
 * or the inspector's scoreToAdd, and print the top 30 entries to the console. The sign-in handlers
 * call the afterSignIn or afterSignFailed actions when they are set. OnSaveFriends logs an
 * invitation result and shows an info dialog.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using AdvancedInspector;
using TMPro;

using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Internal;
using PlayFab.Json;

using Newtonsoft.Json;

using Facebook.Unity;


namespace Beldera.Gameserver{
    public class GameserverConnector : MonoBehaviour{
		[Group("Debug")]
		public string leaderboardKey = string.Empty;
		public Action afterSignIn;
		public Action afterSignFailed;
		[Inspect]
		public object debugResult;
		

		[Group("Debug")]
		public int scoreToAdd;

		public void Start() {
		}

        public void Init() {
        }

		public void SignFacebook() {
			Debug.Log("dev-------Beldera.Gameserver-GameserverConnector");
		}

		public void SignGoogle() {
			Debug.Log("dev-------Beldera.Gameserver-GameserverConnector-SignGoogle");
		}

		public void AddScore(int score) {
		    // Both callbacks are null, so neither success nor failure of the score update is
		    // reported here.
		    API.AddScore(leaderboardKey, score, null, null);
		}

        [Group("Debug")]
        [Inspect]
        public void AddScore() {
		    API.AddScore(leaderboardKey, scoreToAdd, null, null);
		}

        [Group("Debug")]
        [Inspect]
		public void DebugLeaderboard() {
			// Requests 30 entries, and debugResult keeps the whole result for the inspector.
			API.GetLeaderboard(leaderboardKey, false, (result) => {	
				int i = 1;
				debugResult = result;
				foreach(var item in result.Leaderboard) {
					// Ranks count from 1 and are right-aligned in 3 characters, and names are
					// left-aligned in 30, so the first row starts "  1. - " followed by the padded
					// name and the score.
					Debug.LogFormat("{0,3}. - {1,-30} {2}",i++, item.DisplayName, item.StatValue);
				}
			}, (error) => {
				Debug.LogError(error.ErrorMessage);
			}, 30);
		}


		public void InviteFacebookFriends(){
		}

		public void SignIn(Action callback=null){
		}

		public void SignOut(Action callback=null){
		}

		public void ShowLeaderBoardsNative(string leaderBoardId){
		}

		void OnSuccessSignedIn(string text) {
			if(afterSignIn != null)
				afterSignIn();
		}

		void OnFailedSignIn(string text) {
			if(afterSignFailed != null)
				afterSignFailed();
		}



        void OnFacebookLoggedInHandler(string text) {
		    if(afterSignIn != null)
				afterSignIn();
		}

		static void OnSaveFriends(string result){
			Debug.LogFormat("result of invitation: {0} ", result);
			Confirmator.ConfirmationManager.instance.Info("Friends invited", "Invitations were sent successfully. You'l get ^100 per each friend who try tetrun!", "Ok", () => {});
		}
    }
}
