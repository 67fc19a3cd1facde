/*
 * Keeps the current player's profile on the device, in PlayerPrefs and SyleMex.DataStore under
 * GS_LU_ keys, and pushes changes through API whenever GameserverManager reports authentication.
 * The constructor loads id, name, icon, statistics, achievements and user data from the device.
 * LoadUserFromServer overwrites them without syncing back, then saves everything. Update methods
 * change memory, store the value, push it when authenticated and raise the static OnDataChanged
 * event. The Update and Merge methods only ever raise statistics and achievement values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldera.Gameserver;
using SyleMex;
using PlayFab;
using UnityEngine;

namespace Beldera.Gameserver.Model {

public class LocalUser : User {
	public const string localUserNameKey = "GS_LU_name";
	public const string connectedPlatformKey = "GS_LU_platforms";
	public const string localUserIconKey = "GS_LU_icon";
	/// <summary>
	/// Holds the list of userData keys, which LoadUserFromPrefs uses to find the prefixed entries.
	/// </summary>
	public const string localUserStoredKeys = "GS_LU_keys";
	public const string localUserStatsKey = "GS_LU_statistics";
	public const string localUserAchievementsKey = "GS_LU_achievements";
	/// <summary>
	/// Prefix for each userData entry in the DataStore, so key coins is stored as GS_LU_coins.
	/// </summary>
	public const string keyPefix="GS_LU_";
	
	public override string name {
		get {
			// Reloads from PlayerPrefs only when the cached value is the empty string; a null
			// value is returned as it is.
			if( _name == string.Empty ) {
				_name = PlayerPrefs.GetString( localUserNameKey);
			}

			return _name;
		}
		set {
			// Reading name goes through the getter, so an empty cache is refreshed first. The new
			// name goes to the server only if it differs and the user is authenticated; it is
			// stored locally in every case.
			if( name != null )
				if( !name.Equals( value ) ) {
					if(GameserverManager.IsAuthenticated)
					API.UpdateName( value );
				}

			_name = value;
			PlayerPrefs.SetString( localUserNameKey, value );
		}
	}

	public override string icon {
		get {
			if( _icon == string.Empty ) {
				_icon = PlayerPrefs.GetString( localUserIconKey );
			}

			// If there is no icon on the device, a PlayFab login exists and Facebook platform data
			// is present, the getter asks the Facebook manager for the URL. The callback goes
			// through the icon setter, which stores and sends the URL. The getter does not wait
			// and returns the current, still empty, value.
			if(string.IsNullOrEmpty(_icon ) && PlayFabClientAPI.IsClientLoggedIn() && platformData.ContainsKey( Platform.Facebook )) {
				GameserverManager.platform[Platform.Facebook].GetProfileImageUrl( this, url => {
					if( url != null )
						icon = url;
				} );
			}
			return _icon;
		}
		set {
			// Empty or unchanged values are not sent to the server, but the local copy is
			// overwritten either way, even with an empty value.
			if( !string.IsNullOrEmpty( value ) )
				if( !value.Equals( _icon ) && PlayFabClientAPI.IsClientLoggedIn() ) {
					API.UpdateIcon( value );
				}

			_icon = value;
			PlayerPrefs.SetString( localUserIconKey, value );
		}
	}

	/// <summary>
	/// For values that came from the server: stores the name without the API call the setter can
	/// make.
	/// </summary>
	public void SetNameWithoutSync( string name ) {
		_name = name;
		PlayerPrefs.SetString( localUserNameKey, name );
	}

	public void SetIconWithoutSync( string icon ) {
		_icon = icon;
		PlayerPrefs.SetString( localUserIconKey, icon );
	}

	public LocalUser() {
		LoadUserFromPrefs();
	}

	static Action _OnDataChanged;

	/// <summary>
	/// Static, so handlers hear changes from every LocalUser instance.
	/// </summary>
	public static event Action OnDataChanged {
		add { _OnDataChanged += value; }
		remove { _OnDataChanged -= value; }
	}

	static void PerformDataChanged() {
		if( _OnDataChanged != null ) _OnDataChanged();
	}

	void LoadUserFromPrefs() {
		id = PlayerPrefs.GetString( "GS_LU_id", string.Empty );
		_name = PlayerPrefs.GetString( localUserNameKey );
		_icon = PlayerPrefs.GetString( localUserIconKey );

		userData.Clear();
		achievements.Clear();


		string []
			storedKeys         = SyleMex.DataStore.Instance.GetStringArray( localUserStoredKeys );

		// Statistics and achievements load in separate try blocks, so a missing or unreadable
		// entry is logged and the next part still loads.
		try {
			Dictionary<string, int> statisticsSimpleArray =
				Newtonsoft.Json.JsonConvert
					.DeserializeObject<Dictionary<string, int>>( SyleMex.DataStore.Instance.GetString( localUserStatsKey ) );
			foreach( KeyValuePair<string, int> pair in statisticsSimpleArray ) {
				statistic.Add( pair.Key, pair.Value );
				Debug.LogFormat( "#gameserver# load statistic: {0}={1}", pair.Key, pair.Value );
			}
		} catch(Exception e) {
			Debug.LogErrorFormat("#gameserver# cant deserialise statistics: {0}",e);
		}

		try {
			var achievementsJson = SyleMex.DataStore.Instance.GetString( localUserAchievementsKey );
			var dict = Newtonsoft.Json.JsonConvert
				.DeserializeObject<Dictionary<string, float>>(achievementsJson);
			LoadAchievementsFromDictionary( dict );
			if(Debug.isDebugBuild) {
				Debug.LogFormat("#gameserver# loaded achievements: {0}", achievementsJson);
				foreach(KeyValuePair<string, float> pair in  dict) {
					Debug.LogFormat("#gameserver# load achievement: {0}={1}", pair.Key , pair.Value);
				}
			}
		} catch(Exception e) {
			Debug.LogErrorFormat("#gameserver# cant deserialise achievements: {0}",e);
		}

		// Only keys recorded in the stored-keys list are reloaded, each from its prefixed entry.
		if( storedKeys != null ) {
			foreach( string key in storedKeys ) {
				var value = SyleMex.DataStore.Instance.GetString(keyPefix + key);
				userData.Add( key, value );
				PostProcessDataValue( key, ref value );
			}
		}

		localUserLoaded = true;
	}


	/// <summary>
	/// Takes in the profile loaded from the server and keeps it on the device.
	/// </summary>
	public void LoadUserFromServer( User user ) {
		id = user.id;
		SetNameWithoutSync( user.name );
		SetIconWithoutSync( user.icon );
		SetStatistic( user.statistic );
		foreach( var data in user.userData ) SetData( data.Key, data.Value );
		SaveLocalCopy();
	}

	public void SaveLocalCopy() {
		SyleMex.DataStore.Instance.SetString(localUserStatsKey,
		                              Newtonsoft.Json.JsonConvert.SerializeObject( statistic ) );
		var achievementsJson = Newtonsoft.Json.JsonConvert.SerializeObject( achievements );
		PlayerPrefsElite.SetString( localUserAchievementsKey,
		                            achievementsJson );
		SaveUserData();
		PlayerPrefs.SetString( localUserNameKey, _name );
		PlayerPrefs.SetString( localUserIconKey, _icon );
		
		// Listeners run before PlayerPrefs.Save flushes to disk.
		PerformDataChanged();
		
		PlayerPrefs.Save();
		
	}

	bool localUserLoaded = false;

	/// <summary>
	/// Missing, empty or non-numeric values give 0, and only a non-empty value that won't parse
	/// logs a warning. For example, "12" gives 12, "abc" gives 0 with a warning, and an absent key
	/// gives 0 silently.
	/// </summary>
	public int GetInt( string key ) {
		int    output = 0;
		string value  = GetUserData( key );
		bool success = int.TryParse( value , out output );
		if(!success && !string.IsNullOrEmpty( value )) PridaVia.CLogger.LogWarningFormat( "#gameserver# Key {0} is not integer.", key );

		return output;
	}

	

	/// <summary>
	/// Follows the same rules as GetInt, for float values.
	/// </summary>
	public float GetFloat( string key ) {
		float    output = 0;
		string value  = GetUserData( key );
		bool success = float.TryParse( value , out output );
		if(!success && !string.IsNullOrEmpty( value )) PridaVia.CLogger.LogWarningFormat("#gameserver# Key {0} is not float.", key);
		
		return output;
	}
	
	/// <summary>
	/// Looks in memory first. Otherwise the prefixed key must exist in PlayerPrefs before it is
	/// read from the DataStore and cached; an absent key gives the empty string and is not cached.
	/// </summary>
	public override string GetUserData( string key ) {
		if( userData != null )
			if( userData.ContainsKey( key ) ) {
				return userData[key];
			}

		if(!PlayerPrefs.HasKey( keyPefix+ key )) return string.Empty;
		
		var value = SyleMex.DataStore.Instance.GetString(keyPefix + key);
		
		if( userData != null )
			userData.Add( key, value );
		return value;
	}

	/// <summary>
	/// The value is compared as its ToString text, and an equal value returns without saving,
	/// syncing or raising OnDataChanged. A changed or new value is stored under its prefixed key,
	/// cached, sent with API.SetData when authenticated, and announced.
	/// </summary>
	public void UpdateUserData<T>( string key, T value ) {
		var val = value.ToString();
		if( userData.ContainsKey( key ) ) {
			if( userData[key].Equals( val ) ) return;

			SyleMex.DataStore.Instance.SetString(keyPefix + key, value.ToString());
			userData[key] = val;

			if(GameserverManager.IsAuthenticated)
				API.SetData( key, val );

		} else {
			SyleMex.DataStore.Instance.SetString(keyPefix + key, value.ToString());
			userData.Add( key, val );
			if(GameserverManager.IsAuthenticated)
				API.SetData( key, val );
		}
		
		PerformDataChanged();
	}


	/// <summary>
	/// Keeps only values that are new or higher: with 10 stored, 7 is ignored and 15 replaces it.
	/// Only those entries are saved and sent, but OnDataChanged is raised even when nothing
	/// changed.
	/// </summary>
	public void UpdateStatistics( Dictionary<string, int> values ) {
		bool newStuff = false;
		Dictionary<string, int> newStats = new Dictionary<string, int>();
		foreach( var stats in values ) {
			if( !statistic.ContainsKey( stats.Key ) ) {
				statistic.Add( stats.Key, stats.Value );
				newStats.Add( stats.Key, stats.Value );
				newStuff = true;
			}
			else if( statistic[stats.Key] < stats.Value ) {
				var val = stats.Value;
				statistic[stats.Key] = val;
				Debug.LogFormat( "#gameserver# update statistic  {0} from {1} to ", stats.Key, statistic[stats.Key], val );
				newStats.Add( stats.Key, stats.Value );
				newStuff = true;
			}
		}

		if( newStuff ) {
			SyleMex.DataStore.Instance.SetString(localUserStatsKey,
			                              Newtonsoft.Json.JsonConvert.SerializeObject( statistic ) );
			PlayerPrefs.Save();
			if(GameserverManager.IsAuthenticated) API.AddScore( newStats );
		}
	
		PerformDataChanged();
	}

	public void SendStatisticsToServer() {
		// Sends the whole statistic set, not only the changes.
		if(GameserverManager.IsAuthenticated) API.AddScore( statistic );
	}

	public void UpdateAchievement( string key, float progress ) {
		// Progress only rises, and Mathf.Approximately ignores increases within float tolerance:
		// 0.5 then 0.6 updates, a repeated 0.5 does not. A new key is always added and processed.
		if( achievements.ContainsKey( key ) ) {
			var oldVal = achievements[key];
			if( progress > oldVal && !Mathf.Approximately( oldVal, progress ) ) {
				achievements[key] = progress;
				ProccessAchievementChange( key, progress );
			}
		}
		else {
			achievements.Add( key, progress );
			ProccessAchievementChange( key, progress );
		}

		PerformDataChanged();
	}

	void ProccessAchievementChange( string key, float progress ) {
		// Each platform manager decides for itself whether to report. The JSON of all achievements
		// is then saved and sent as the achievements user data.
		foreach( var platform in GameserverManager.platform ) {
			platform.Value.UpdateAchievement( key, progress );
		}

		SaveAchievements();
	}

	void SaveAchievements() {
		var achievementsJson =
			Newtonsoft.Json.JsonConvert.SerializeObject( achievements );
		PlayerPrefsElite.SetString( localUserAchievementsKey,
		                            achievementsJson );
		if(GameserverManager.IsAuthenticated)
			API.SetData( "achievements", achievementsJson );
	}

	/// <summary>
	/// Keeps the larger value for each key and adds unknown keys. It saves and raises OnDataChanged
	/// only if at least one entry changed, and unlike UpdateAchievement it does not report to the
	/// platform managers.
	/// </summary>
	public void MergeAchievements( Dictionary<string, float> data ) {
		int count = 0;
		foreach( var pair in data ) {
			if( achievements.ContainsKey( pair.Key ) ) {
				if( pair.Value > achievements[pair.Key] ) {
					achievements[pair.Key] = pair.Value;
					count++;
				}
			}
			else {
				achievements.Add( pair.Key, pair.Value );
				count++;
			}
		}

		if( count > 0 ) {
			SaveAchievements();
			PerformDataChanged();
		}
	}

	/// <summary>
	/// Keeps a value that is already on the server, on the device only.
	/// </summary>
	public override void SetData( string key, string value ) {
		// Makes no API call. The key list is rewritten so the value reloads on the next start.
		base.SetData( key, value );
		SyleMex.DataStore.Instance.SetString( keyPefix + key, value );
		SaveStoredDataKeys();
	}

	/// <summary>
	/// Empty values are not written, though their keys stay in the rewritten key list.
	/// </summary>
	public void SaveUserData() {
		if( userData == null ) return;
		foreach( var el in userData ) {
			if( !string.IsNullOrEmpty( el.Value ) ) {
				SyleMex.DataStore.Instance.SetString(keyPefix + el.Key, el.Value);
			}
		}

		SaveStoredDataKeys();
	}

	void SaveStoredDataKeys() {
		SyleMex.DataStore.Instance.SetStringArray(localUserStoredKeys, userData.Keys.ToArray());
	}

}
}
