/*
 * Loads a leaderboard through the API into a UIListViewer, switching the spinner, error, content
 * and no-results panels around each request. In global mode it renders the top topLimit entries,
 * then fetches entries around the local player and appends any not yet shown. counter carries the
 * next expected position between those two renders. Rows can open a popup with a player's stats.
 */
using Beldera.Gameserver;
using Beldera.Gameserver.Model;
using Beldera.UI;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Beldera.Gameserver {
	public class LeaderboardViewer : MonoBehaviour {
		public string leaderboardKey = string.Empty;
		public string scorePrefix = string.Empty;
		public string scorePostfix = string.Empty;

		public bool ignoreZeroValues = true;
		/// <summary>
		/// Only the global request uses topLimit; the other one always asks for 40.
		/// </summary>
		public int topLimit = 10;

		public bool global = false;
		public UIListViewer viewer;
		public UIListItem divider;
		public RectTransform spinner;
		public RectTransform content;
		public RectTransform error;
		public RectTransform noResultsSlide;
		public bool hideContentWhenReload;
		public bool hideContentWhenFail;
		public bool showAsLevel;
		public bool enableUserDetail;
		public UIStatsWindow userDetailPrefab;
        public Color[] colorByPosition;
        protected bool loadingUser;
		/// <summary>
		/// After a render this holds one past the last position drawn.
		/// </summary>
		int counter = 1;
		bool lastCheck;

		void OnEnable() {
			Reload();
		}

		public void SetGlobal(bool global){
			this.global = global;
			Reload();
		}

		public void SetKey(string key){
			this.leaderboardKey = key;
			Reload();
		}

		public virtual void Reload(){
			if(hideContentWhenReload)
				content.gameObject.SetActive(false);
			if(error != null)
				error.gameObject.SetActive(false);

			if(spinner != null)
				spinner.gameObject.SetActive(true);

			if(noResultsSlide != null)
				noResultsSlide.gameObject.SetActive(false);

			counter = 0;
			if(global) {
			    API.GetLeaderboard(leaderboardKey, global, RenderGlobalAndGetAround, (errorMessage) => {
			    if(error != null)
				    error.gameObject.SetActive(true);

			    if(spinner != null)
				    spinner.gameObject.SetActive(false);

			    if(hideContentWhenFail)
				    content.gameObject.SetActive(false);
		        }, topLimit);
			} else {
			    API.GetLeaderboard(leaderboardKey, global, this.Render, (errorMessage) => {
			    if(error != null)
				    error.gameObject.SetActive(true);

			    if(spinner != null)
				    spinner.gameObject.SetActive(false);

			    if(hideContentWhenFail)
				    content.gameObject.SetActive(false);
		        }, 40);
			}
		}
		protected void BuildAction(string userId, out System.Action result) {
			result = () => {
				// loadingUser ignores further taps until the user request answers. An error only
				// clears the flag.
				if(!loadingUser){
					loadingUser = true;
					API.GetUserInfo(userId, (loadedUser) => {
						loadingUser = false;
						// The prefab's onLoadAction is No while the popup opens. It is set back to
						// LocalUser in the popup callback, after the shown window loads the
						// fetched user.
						userDetailPrefab.onLoadAction = UIStatsWindow.OnLoadAction.No;
						Popup.PopupWindow.instance.ShowPopup(userDetailPrefab.gameObject, loadedUser.name, true, (a)=>{
							var stats = a.GetComponent<UIStatsWindow>();
							stats.onLoadAction = UIStatsWindow.OnLoadAction.No;
							stats.LoadUser(loadedUser, false);

							userDetailPrefab.onLoadAction = UIStatsWindow.OnLoadAction.LocalUser;
						});
					}, (a)=>{
						loadingUser = false;
					});
				}
			};
		}

		protected void Render(GetLeaderboardResult list){
			Render(list, true, 0, null);
		}
		
		protected void RenderGlobalAndGetAround(GetLeaderboardResult list){
			this.Render(list, true, 0, null);
			// Asks for 9 entries around the player. They are drawn from counter onward, with the
			// divider marking any gap.
			API.GetLeaderboardAroundPlayer(leaderboardKey, global, this.RenderAdditional, (errorMessage) => {
				if(error != null)
					error.gameObject.SetActive(true);

				if(spinner != null)
					spinner.gameObject.SetActive(false);

				if(hideContentWhenFail)
					content.gameObject.SetActive(false);
			}, 9);
		}

		protected void RenderAdditional(GetLeaderboardResult list){
			Render(list, false, counter, divider);
		}

		protected void Render(GetLeaderboardResult list, bool empty, int start, UIListItem divider) {
			if(empty)
				viewer.Empty();

			var i = start;
			// Only a fresh list (start 0) can show the no-results slide, so an empty around-player
			// batch leaves it hidden.
			if(list.Leaderboard.Count == 0 && start == 0 && noResultsSlide != null)
				noResultsSlide.gameObject.SetActive(true);
			
			foreach (PlayerLeaderboardEntry entry in list.Leaderboard) {
				Debug.Log("i is " + i);
				// Positions are 0-based, and i is the next expected one. If the top list drew 0 to
				// 9, i is 10. A later batch of 7 to 15 then skips 7 to 9 and adds 10 to 15 with no
				// divider. A batch of 50 to 58 instead jumps i to 50 and adds the divider first.
				if(i < entry.Position) {
					i = entry.Position;
					if(divider != null) {
						viewer.AddWithSpecialItem(divider, new object[0]);
					}
				}
				
				if(i == entry.Position) {

					var val = showAsLevel ? Beldera.Tetrun.Info.CalculateLevel(entry.StatValue) : entry.StatValue;
					var text = scorePrefix + val + scorePostfix;
					System.Action action = null;
					if(enableUserDetail){
                        BuildAction(entry.PlayFabId, out action);
                    }

					// The position picks the color, clamped to the last entry: with three colors,
					// position 5 uses index 2. With no colors the row is black.
					var rowColor = colorByPosition.Length > 0 ? colorByPosition[Mathf.Min(i, colorByPosition.Length -1)] : Color.black;

					var name = User.ValidateUsername(entry.DisplayName, entry.Profile.PlayerId);
					if(entry.PlayFabId == GameserverManager.LocalUser.id){
						name = "<b>"+name+"</b>";
					}

					var itemObject = viewer.Add(name, text, action, "" + (entry.Position + 1), rowColor);
					if(itemObject.images.Length > 0){
						entry.Profile.LoadProfileImage(itemObject.images[0]);
					}
					i++;
				}
			}
			counter = i;
			viewer.AutoResize();

			content.gameObject.SetActive(true);
			if(spinner != null)
				spinner.gameObject.SetActive(false);
		}

		public void Update() {
			// Hides the list while a popup animates. SetActive runs only when that state changes
			// from the previous frame.
			var showList = !Popup.PopupWindow.isAnimating;
			if(showList != lastCheck)
				viewer.gameObject.SetActive(showList);
			lastCheck = showList;
		}
	}
}
