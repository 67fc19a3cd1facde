/*
 * Fills a profile statistics panel from a gameserver User. Each configured Stat, UserData and
 * WheelData entry looks up its key in the user's statistic or user-data dictionaries and falls
 * back to its own default. It can format the value as a seconds-based clock string, then writes
 * prefix, value and postfix to its text. OnEnable picks the local user or a preassigned
 * selectedUser according to onLoadAction. LoadUser also sets the popup header, profile image,
 * achievement counter and a level progress bar derived from the total score; LoadLocalUser reuses
 * it, then switches which object groups are visible.
 */
using System;
using Beldera.Tetrun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Beldera;
using Beldera.Gameserver;
using Beldera.Gameserver.Model;
using PridaVia;
using Popup;

public class UIStatsWindow : MonoBehaviour {
	/// <summary>
	/// Chooses what OnEnable loads; SelectedUser does nothing while selectedUser is null.
	/// </summary>
	public enum OnLoadAction {
		No,
		LocalUser,
		SelectedUser
	}

	[Serializable]
	public class Stat {
		public TMP_Text value;
		public string key;
		public string prefix;
		public string postfix;
		public bool isTime = false;
		public int defaultValue = 0;
	}

	[Serializable]
	public class UserData {
		public TMP_Text value;
		public string key;
		public string prefix;
		public string postfix;
		public bool isTime = false;
		public string defaultValue;
	}

	[Serializable]
	public class WheelData {
		public TMP_Text value;
		public string key;
		public string prefix;
		public string postfix;
		public Image mask;
		public float defaultValue = 0f;
		public float max;
	}

	public OnLoadAction onLoadAction = OnLoadAction.No;
	[SerializeField]
	public Stat[] stats = null;
	[SerializeField]
	public UserData[] userData = null;
	[SerializeField]
	public WheelData[] wheelData = null;
	public TMP_Text achievementsCountText;
	public Image achievementsMask;
	public string totalScoreKey = "total_score";
	
	public TMP_Text progressCounter;
	public TMP_Text currentLevel;
	public TMP_Text nextLevel;
	public RectTransform progressLoader;

	public Image profileImage;

	public GameObject friendsViewer;
	public GameObject leaderboardsViewer;
	public int leaderboardWidth = 650;

	public GameserverConnector loginWindow;

	public User selectedUser;
	
	public GameObject[] showInLocalUser;
	public GameObject[] showInUser;
	
	private void OnEnable() {
		if (onLoadAction == OnLoadAction.LocalUser) {
			LoadLocalUser();
		} else if (onLoadAction == OnLoadAction.SelectedUser && selectedUser != null) {
			LoadUser(selectedUser);
		}
	}

	public void LoadLocalUser() {
		// noEnable is true so LoadUser leaves the visibility groups untouched; the local-user
		// layout is applied below instead.
		LoadUser(GameserverManager.LocalUser, true);
		string name = GameserverManager.LocalUser.name;
		// Overwrites the header LoadUser just set, this time always validating against
		// LocalUser.id.
		PopupWindow.instance.headerText.text = User.ValidateUsername(name, GameserverManager.LocalUser.id);
		CLogger.LogFormat("#UI#Set username header to {0}", name);
		
		foreach (var o in showInUser) {
			o.SetActive(false);
		}
		foreach (var o in showInLocalUser) {
			o.SetActive(true);
		}
	}
	
	public void LoadUser(User user, bool noEnable = false) {
		// The id used for name validation comes from originalPlayer when one is attached.
		PopupWindow.instance.headerText.text = User.ValidateUsername(user.name, user.originalPlayer != null ? user.originalPlayer.PlayerId : user.id);

		if (!noEnable) {
			foreach (var o in showInUser) {
				o.SetActive(true);
			}
			foreach (var o in showInLocalUser) {
				o.SetActive(false);
			}
		}

		// An attached originalPlayer loads its own picture; otherwise the icon is loaded through
		// Connection only when icon, connection and target image all exist.
		if (user.originalPlayer != null) {
			user.originalPlayer.LoadProfileImage(profileImage);
		} else {
			if (!string.IsNullOrEmpty(user.icon) && Connection.Instance != null && profileImage != null) {
				Connection.Instance.LoadImage(user.icon, profileImage);
			}
		}
		
		foreach (var stat in stats) {
			string sValue;

			if (user.statistic.ContainsKey(stat.key)) {
				int val = user.statistic[stat.key];
				sValue = val.ToString();
			}
			else {
				sValue = stat.defaultValue.ToString();
			}

			// For example, a stored 3725 becomes "1:02:05".
			if (stat.isTime) {
				sValue = ParseTime(sValue);
			}
			
			stat.value.SetTranslatedText(stat.prefix + sValue + stat.postfix);
		}
		
		foreach (var userD in userData) {
			string val = !user.userData.ContainsKey(userD.key) ? userD.defaultValue : user.userData[userD.key];
			
			if (userD.isTime) {
				val = ParseTime(val);
			}
			
			userD.value.SetTranslatedText(userD.prefix + val + userD.postfix);
		}
		
		foreach (var userD in wheelData) {
			float value = userD.defaultValue;
			string userDataValueString = user.GetUserData(userD.key);
			// An empty string keeps defaultValue; a non-empty but unparsable string leaves value
			// at 0, since TryParse writes 0 on failure.
			if (!userDataValueString.Equals(string.Empty)) {
				float.TryParse(userDataValueString, out value);
			}
			userD.value.SetTranslatedText(userD.prefix + value + userD.postfix);
			userD.mask.fillAmount = value/userD.max;
		}
		
		int achievementCount = user.GetAchievementCount();
		// The total shown is never below the earned count, and the fill is clamped to 0..1.
		achievementsCountText.text = achievementCount + "/" + Mathf.Max(GameserverSettings.Instance.achievements.Length, achievementCount);
		achievementsMask.fillAmount = Mathf.Clamp01((float)achievementCount / (float)GameserverSettings.Instance.achievements.Length);

		// A user with no total score entry counts as level-0 score 0.
		int totalScore = !user.statistic.ContainsKey(totalScoreKey) ? 0: user.statistic[totalScoreKey];
		int currentLevelValue = Info.CalculateLevel(totalScore);
		int nextLevelValue = currentLevelValue + 1;

		int currentLevelScore = Info.GetLevelScoreLimit(currentLevelValue);
		int nextLevelScore = Info.GetLevelScoreLimit(nextLevelValue);
		
		currentLevel.SetTranslatedText(currentLevelValue.ToString());
		nextLevel.SetTranslatedText(nextLevelValue.ToString());
		progressCounter.SetTranslatedText(totalScore + " / " + nextLevelScore);

		// Fraction of the way from the current level's threshold to the next; e.g. thresholds 1000
		// and 1500 with a score of 1200 give 0.4, moving the bar's right anchor to 40% of its
		// parent.
		float amount = (totalScore - currentLevelScore) / (float)(nextLevelScore - currentLevelScore);
		progressLoader.anchorMax = new Vector2(amount,1);
	}

	/// <summary>
	/// Unparsable input counts as 0 seconds ("0:00"), and fractions are truncated. Under an hour
	/// the result is minutes:seconds, e.g. 125 gives "2:05"; otherwise it is total
	/// hours:minutes:seconds.
	/// </summary>
	public static string ParseTime(string val) {
		float fValue = 0f;

		float.TryParse(val, out fValue);
					
		TimeSpan t = new TimeSpan(0,0, (int)(fValue)); 
		if (t.TotalMinutes  >= 60) {
			return string.Format("{0}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
		}
		return string.Format("{0}:{1:00}", (int)t.TotalMinutes, t.Seconds);
	}
	
	public void ShowFriends() {
		PopupWindow.instance.ShowPopup(friendsViewer, "Friends", true, null, true, false, leaderboardWidth);
	}
	
	public void ShowLeaderboards() {
		PopupWindow.instance.ShowPopup(leaderboardsViewer, "Leaderboards", false, null, true, false, leaderboardWidth);
	}
}
