/*
 * Links the native game-services login (through NPBinding) to the game server, and mirrors
 * achievements and scores to the platform. SignIn authenticates the native local user;
 * SignInCallBack then logs in to the server by device id. Only if that succeeds is isSigned set
 * and LoginOrLinkOperations run, which syncs the name, pulls platform achievement progress into
 * LocalUser, attaches the shared data and announces the sign-in. SignOut undoes the attachment and
 * the announcement. Keys go through the translation tables before reporting, and reports are
 * dropped while isSigned is false.
 */
using System;
using System.Collections.Generic;
using AdvancedInspector;
using Beldera.Gameserver.Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using VoxelBusters.NativePlugins;

namespace Beldera.Gameserver.GameService {

#region android part

[CreateAssetMenu( fileName = "GAMESERVER_GAME_SERVICE", menuName = "Beldera/Gameserver/Game services settings" )]
public class GameServicePlatformManager : PlatformManager {

	bool isSigned;
	bool inited;

	[Inspect]
	static GameServiceData data = new AndroidData();
	public static ExternalAuthenticationCredentials serverAuthData;

	public override Platform Platform => Platform.GameService;

	public override bool IsSigned => isSigned;

	public override void Init() {
		InitInternal();
	}

	void CheckIfInit( Scene old, Scene newScene ) {
	}

	void InitInternal() {
		inited = true;
	}

	void InternalAutoSign() {
	}

	public override void SignIn( Action<string> successCallBack = null, Action<string> failCallBack = null ) {
		// The native result goes to SignInCallBack with the caller's callbacks, so the caller
		// hears of success only after the server login has also succeeded.
		NPBinding.GameServices.LocalUser.Authenticate( ( success, error ) => SignInCallBack( success, error, successCallBack, failCallBack ) );
	}

	public override void ForceLinkAcount() {
		if( isSigned ) LoginOrLinkOperations();
	}

	/// <summary>
	/// After the device's sign-in, signs in to the game server with the device and links the account to it.
	/// </summary>
	void SignInCallBack( bool success, string error, Action<string> successCallBack = null,
		Action<string> failCallBack = null, bool allowOnlyHardLink = false ) {
		if( !success ) {
			if( failCallBack != null ) failCallBack( error );
			return;
		}
		// The server login runs only after native authentication has succeeded, and it passes the
		// setup's autoCreateAccount flag. If native sign-in works but the server login fails, the
		// fixed message is reported and isSigned stays false.
		GameserverManager.TryDeviceIdLogin( () => {
			isSigned = true;
			data.id = NPBinding.GameServices.LocalUser.Identifier;
			LoginOrLinkOperations();
			if( successCallBack != null ) successCallBack( data.id );
		}, () => {
			if( failCallBack != null ) failCallBack( "Game server login failed." );
		}, GameserverManager.setup.autoCreateAccount );
	}

	#region token and id

	public static string GetDebugCustomId() {
		return "DEBUG_CUSTOM_ID_" + NPBinding.GameServices.LocalUser.Name;
	}
	#endregion

	#region GameserverMethods

	protected override void LoginOrLinkOperations() {
		API.UpdateNameIfEmpty( NPBinding.GameServices.LocalUser.Name );
		PlayerPrefs.SetInt( "autologinfailed", 0 );
		// This runs in the background: platform progress reaches LocalUser when LoadAchievements
		// calls back.
		MergeAchievements();
		GameserverManager.LocalUser.AddPlatformData( data );
		GameserverManager.PerformSignedIn( Gameserver.Platform.GameService );
	}
	/// <summary>
	/// Local state is cleared only if native sign-out succeeds; on failure isSigned and the
	/// platform data stay as they were.
	/// </summary>
	public override void SignOut( Action successCallBack = null, Action<string> failCallBack = null ) {
		NPBinding.GameServices.LocalUser.SignOut( ( success, error ) => {
			if( !success ) {
				if( failCallBack != null ) failCallBack( error );
				return;
			}
			isSigned = false;
			GameserverManager.LocalUser.RemovePlatformData( data );
			GameserverManager.PerformSignedOut( Gameserver.Platform.GameService );
			if( successCallBack != null ) successCallBack();
		} );
	}

	public override bool CanBeAuthorised() {
		return NPBinding.GameServices.IsAvailable() && NPBinding.GameServices.LocalUser.IsAuthenticated;
	}

	public override bool IsUserAuthorised() {

		// Both checks need the native user to be authenticated, so this gives the same result as
		// CanBeAuthorised.
		return NPBinding.GameServices.LocalUser.IsAuthenticated && CanBeAuthorised();
	}

	public override void CheckIfUserIsAuthorised( Action ifAuthorised, Action ifUnathorised = null ) {
		var next = IsUserAuthorised() ? ifAuthorised : ifUnathorised;
		if( next != null ) next();
	}

	/// <summary>
	/// The platform's id for one of the game's keys, or the key itself when it is not translated.
	/// </summary>
	static string PlatformId( IdTranslation[] translations, string key ) {
		// Linear search in which the first matching global key wins. A key with no entry is
		// returned unchanged and reported under its own name.
		foreach( var translation in translations ) {
			if( translation.global == key ) return translation.platform;
		}
		return key;
	}

	public override void UpdateAchievement( string achievementKey, float progress ) {
		if( !isSigned ) return;
		// Progress is taken as a fraction from 0 to 1 and sent as a percentage, so 0.25 becomes
		// 25. Failures are only logged.
		NPBinding.GameServices.ReportProgressWithGlobalID( PlatformId( achievements, achievementKey ), progress * 100,
			( success, error ) => { if( !success ) Debug.LogWarning( "#gameserver# achievement not reported: " + error ); } );
	}

	public override void UpdateAchievements( Dictionary<string, float> achievements ) {
		 foreach( var pair in achievements ) {
			 UpdateAchievement( pair.Key, pair.Value );
		 }
	}

	/// <summary>
	/// Takes in the progress the platform holds for each of the game's achievements.
	/// </summary>
	public void MergeAchievements() {
		NPBinding.GameServices.LoadAchievements( ( loaded, error ) => {
			if( loaded == null ) return;
			var progress = new Dictionary<string, float>();
			// Only achievements listed in the translation table are merged, turned from a platform
			// percentage back into a fraction under the game's key (75 becomes 0.75).
			// LocalUser.MergeAchievements then keeps the larger of this value and the stored one.
			foreach( var translation in achievements ) {
				foreach( var achievement in loaded ) {
					if( achievement.GlobalIdentifier == translation.platform )
						progress[translation.global] = (float)achievement.PercentageCompleted / 100f;
				}
			}
			GameserverManager.LocalUser.MergeAchievements( progress );
		} );
	}

	public override void AddScore( string leaderboardId, int value ) {
		// Scores are dropped while not signed in; the leaderboard key goes through the same
		// translation as achievement keys.
		if( !isSigned ) return;
		NPBinding.GameServices.ReportScoreWithGlobalID( PlatformId( leaderboards, leaderboardId ), value,
			( success, error ) => { if( !success ) Debug.LogWarning( "#gameserver# score not reported: " + error ); } );
	}

	public override void GetProfileImageUrl( Model.User user, Action<string> onLoad ) {
	}

	#endregion

}

#endregion android part
}
