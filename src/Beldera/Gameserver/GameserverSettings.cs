/*
 * A project-wide settings asset for the gameserver, reached as a singleton through
 * SingletonScriptable. It holds serialized configuration: the connection check, platform managers,
 * achievements, default user-data keys, leaderboard keys, the login scene name, the
 * account-creation flag, the default image and the colour palette. Its play-mode members read live
 * state from GameserverManager and Connection. A leaderboard's int id is its position in
 * leaderboardNameToId.
 */
using System;
using AdvancedInspector;
using Beldera.Gameserver;
using Beldera.Gameserver.Model;
using SyleMex;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;


using Debug = UnityEngine.Debug;

namespace Beldera.Gameserver {
public class GameserverSettings : SingletonScriptable<GameserverSettings> {

	[NonSerialized]
	[Inspect( "IfRunning" )] public object debugLastResult;

	[UnityEngine.SerializeField] public ConnectionCheck    connectionCheck;
	public                              PlatformManager [] platforms;
	[UnityEngine.SerializeField] public Achievement []     achievements;

	[UnityEngine.SerializeField] public string [] defaultUserData;

	[Inspect]
	public void DebugSerialiseLastResult() {
		Debug.Log( JsonConvert.SerializeObject( debugLastResult ) );
	}

	[Inspect( "IfRunning" )]
	[Group( "Status" )]
	public string AccessToken => GameserverManager.AccessToken;

	[Inspect( "IfRunning" )]
	[Group( "Status" )]
	public static LocalUser localUserInfo => GameserverManager.LocalUser;

	/// <summary>
	/// The Inspect attributes name this method; it returns true only while the application is
	/// playing.
	/// </summary>
	bool IfRunning() {
		return Application.isPlaying;
	}


	public string [] leaderboardNameToId;

	/// <summary>
	/// Returns the index of the first equal key. With {"daily","weekly"}, "weekly" gives 1; an
	/// unknown key logs a warning and gives -1.
	/// </summary>
	public int GetLeaderboardId( string key ) {
		for( var i = 0; i < leaderboardNameToId.Length; i++ ) {
			if( leaderboardNameToId[i].Equals( key ) )
				return i;
		}

		Debug.LogWarningFormat( "Leadeboard with key {0} not defined.", key );
		return -1;
	}

	/// <summary>
	/// The id must be a valid index into leaderboardNameToId, such as one returned by
	/// GetLeaderboardId; -1 is not one.
	/// </summary>
	public string GetLeaderboardKey( int id ) {
		return leaderboardNameToId[id];
	}


	[Inspect( "IfRunning" )]
	[Group( "Status" )]
	public static Status status => !Application.isPlaying
		                               ? Status.Disconnected
		                               : Connection.Instance.status;

	public string allowedSceneToLogin = "menu";

	public bool autoCreateAccount = true;

	public Sprite    defaultUserImage;
	public Color[] userRandomColors;

	/// <summary>
	/// Picks a stable colour for a name by hashing it. With 4 colours and a hash of -10, the
	/// absolute value 10 modulo 4 selects index 2. A missing or empty palette gives black.
	/// </summary>
	public static Color GetUserColorByName( string name ) {
			if(SingletonScriptable<GameserverSettings>.Instance.userRandomColors==null || SingletonScriptable<GameserverSettings>.Instance.userRandomColors.Length==0) return Color.black;
		return SingletonScriptable<GameserverSettings>.Instance.userRandomColors[Math.Abs( Animator.StringToHash( name ) ) %
		                                            SingletonScriptable<GameserverSettings>.Instance.userRandomColors
		                                                .Length];
	}
}
}
