/*
 * Shows the player's friends in the leaderboard list UI. Reload, which the inherited OnEnable
 * calls, asks the API for friends; Render then fills one row per friend, and RenderError shows the
 * error panel instead.
 */
using System.Collections.Generic;
using Beldera.Gameserver;
using Beldera.UI;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Beldera.Gameserver {
	public class FriendlistViewer : LeaderboardViewer {
		
		[System.NonSerialized, HideInInspector]
		public bool global;

		/// <summary>
		/// Unlike the base Reload, this does not hide the content, error panel or no-results slide
		/// before the request.
		/// </summary>
		public override void Reload(){
			if(spinner != null)
				spinner.gameObject.SetActive(true);
			API.GetFriends(Render, RenderError);
		}

		private void Render(GetFriendsListResult list){
			Render(list.Friends);
		}

		private void RenderError(PlayFabError playFabError){
			if(error != null)
				error.gameObject.SetActive(true);

			if(spinner != null)
				spinner.gameObject.SetActive(false);

			if(hideContentWhenFail)
				content.gameObject.SetActive(false);
		}
		/// <summary>
		/// One row per friend with their name, in the order the server gives.
		/// </summary>
		protected void Render(List<FriendInfo> list){
			viewer.Empty();
			// The slide is shown for an empty list and hidden again for any non-empty one.
			if(noResultsSlide != null)
				noResultsSlide.gameObject.SetActive(list.Count == 0);
			foreach(var friend in list){
				viewer.Add(Model.User.ValidateUsername(friend.TitleDisplayName, friend.FriendPlayFabId));
			}
			viewer.AutoResize();
			content.gameObject.SetActive(true);
			if(spinner != null)
				spinner.gameObject.SetActive(false);
		}
		
	}
}
