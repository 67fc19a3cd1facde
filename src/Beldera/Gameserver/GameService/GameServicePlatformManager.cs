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
	}

	void CheckIfInit( Scene old, Scene newScene ) {
	}

	void InitInternal() {
	}

	void InternalAutoSign() {
	}

	public override void SignIn( Action<string> successCallBack = null, Action<string> failCallBack = null ) {
	}

	public override void ForceLinkAcount() {
	}

	void SignInCallBack( bool success, string error, Action<string> successCallBack = null,
		Action<string> failCallBack = null, bool allowOnlyHardLink = false ) {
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
		MergeAchievements();
		GameserverManager.LocalUser.AddPlatformData( data );
		GameserverManager.PerformSignedIn( Gameserver.Platform.GameService );
	}
	public override void SignOut( Action successCallBack = null, Action<string> failCallBack = null ) {
	}

	public override bool CanBeAuthorised() {
		return NPBinding.GameServices.IsAvailable() && NPBinding.GameServices.LocalUser.IsAuthenticated;
	}

	public override bool IsUserAuthorised() {

		return NPBinding.GameServices.LocalUser.IsAuthenticated && CanBeAuthorised();
	}

	public override void CheckIfUserIsAuthorised( Action ifAuthorised, Action ifUnathorised = null ) {
	}

	public override void UpdateAchievement( string achievementKey, float progress ) {
	}

	public override void UpdateAchievements( Dictionary<string, float> achievements ) {
		 foreach( var pair in achievements ) {
			 UpdateAchievement( pair.Key, pair.Value );
		 }
	}

	public void MergeAchievements() {
	}

	public override void AddScore( string leaderboardId, int value ) {
	}

	public override void GetProfileImageUrl( Model.User user, Action<string> onLoad ) {
	}

	#endregion

}

#endregion android part
}
