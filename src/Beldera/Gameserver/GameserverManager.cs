/*
 * A static hub for the game-server session: it loads the settings, registers the platform
 * managers, holds the local user and the stored access token, and raises the sign-in, sign-out,
 * user-sync and friends events. init runs lazily from the LocalUser and setup getters; it hooks a
 * device-id login to the connection's online event and loads the stored user when a token exists.
 * Platform sign-in goes through the matching manager, while device-id login talks to PlayFab
 * directly on Android and iOS. Request sends API calls through the Connection, first showing the
 * login window when there is no session and the scene allows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using Beldera.Purchasing;

namespace Beldera.Gameserver{
public static class GameserverManager
{

	public const string friendsNotifiedKey = "friendsNotified";

	// Notification handling
	public delegate void SignInAction(Platform platform);

	public delegate void SignOutAction(Platform platform);

	public delegate void NewAchievements(params string[] achievementsKey);

	public delegate void NewFriendsAction(int count, List<Beldera.Gameserver.Model.User> friends);

	public static Platform defaultPlatform;

	public static event SignInAction OnSignedIn;

	public static event SignOutAction OnSignedOut;

	public static event NewFriendsAction OnFriendsAdded;

	public static event Action OnUserSynced;

	public static event NewAchievements OnAchievementsUnlocked;

	public static readonly GameserverTasks Instance = new GameserverTasks();

	/// <summary>
	/// Names of server reads whose cached answers are stale.
	/// </summary>
	public static readonly HashSet<string> CacheInvalidation = new HashSet<string>();

	/// <summary>
	/// Created by init, and the getter runs init on first use.
	/// </summary>
	static Beldera.Gameserver.Model.LocalUser _localUser;
	public static Beldera.Gameserver.Model.LocalUser LocalUser
	{
		get
		{
			if (_localUser == null)
			{
				init();
			}
			return _localUser;
		}
	}

    static string accessToken;
    public static string AccessToken{
        get{
            // An empty field counts as not loaded and is read again from PlayerPrefs on each get
            // until a value is stored.
            if(string.IsNullOrEmpty(accessToken)){
                accessToken = PlayerPrefs.GetString("GS_LU_token",string.Empty);
            }
            return accessToken;
        }
        set{
            // The part before the first '|' becomes the local user's id, so "u42|abc" gives "u42";
            // a value without '|' is used whole, and a null value throws at Split.
            string[] values = value.Split('|');
            PlayerPrefs.SetString("GS_LU_token",value);
            accessToken = value;
            LocalUser.id = values[0];
        }
    }

    static uint userVersion=0;

    public static uint UserVersion{
        get{
            // Zero doubles as the not-loaded marker, so a stored version of 0 is read again from
            // PlayerPrefs on every get.
            if (userVersion == 0)
            {
                userVersion = (uint)PlayerPrefs.GetInt("GS_LU_version",0);
            }
            return userVersion;
        }
        set{
            // Every assignment marks the version as updated, even when the number is the same.
            userVersionUpdated = true;
            PlayerPrefs.SetInt("GS_LU_version",(int)value);
            userVersion = value;
        }
    }

	public static bool IsAuthenticated
	{
		get
		{
			// This needs init to have filled platform; any signed manager returns true before
			// PlayFab's own login state is checked.
			foreach (KeyValuePair<Platform, PlatformManager> pl in platform)
			{
				PridaVia.CLogger.LogFormat("#gameserver# Is platform {0} signed = {1}", pl.Key, pl.Value.IsSigned);
				if (pl.Value.IsSigned)
				{
					return true;
				}
			}
			return PlayFabClientAPI.IsClientLoggedIn();
		}
	}

	public static bool userVersionUpdated = false;

	static GameserverSettings _setup;

	public static GameserverSettings setup
	{
		get
		{
			if (_setup == null)
			{
				init();
			}
			return _setup;
		}
	}

	/// <summary>
	/// Filled by init with one manager per Platform; two managers with the same Platform make
	/// Dictionary.Add throw, which stops init before _inited is set.
	/// </summary>
	public static Dictionary<Platform, PlatformManager> platform;

	static bool _inited = false;

	/// <summary>
	/// Counts every RegisterForPush call, including the ones that return early.
	/// </summary>
	static int tryCount;

    static Action tryDeviceIdLoginForDelegate;
	public static void init()
	{
        if (_inited) return;
        // _setup and _localUser are assigned before any manager.Init runs, so a manager that reads
        // setup or LocalUser does not re-enter init.
        _setup = SingletonScriptable<GameserverSettings>.Instance;
        var conn = Connection.Instance;
        if (tryDeviceIdLoginForDelegate == null)
            tryDeviceIdLoginForDelegate = TryDeviceIdLogin;

        // Each time the connection comes online, a device-id login is tried with the settings'
        // autoCreateAccount.
        conn.onBecameOnline += tryDeviceIdLoginForDelegate;
        conn.StartConnectionCheck();
		_localUser = new Beldera.Gameserver.Model.LocalUser();
		accessToken = PlayerPrefs.GetString("GS_LU_token", string.Empty);
		platform = new Dictionary<Platform, PlatformManager>();
		foreach (PlatformManager manager in _setup.platforms)
		{
			platform.Add(manager.Platform, manager);
			manager.Init();
		}
		{
            Connection connect = Connection.Instance;
			// API.LoadLocalUser runs here only when a token was saved earlier.
			if (!string.IsNullOrEmpty(accessToken))
			{
				API.LoadLocalUser();
			}
			// _inited is set only at the end, after every manager has been initialised.
			_inited = true;
		};
	}

    public static void TryDeviceIdLogin()
    {
        TryDeviceIdLogin(null, null, setup.autoCreateAccount);
    }

    /// <summary>
    /// Success is reported before API.LoadLocalUser finishes; the signed-in event with NoPlatform
    /// comes later, from its callback.
    /// </summary>
    public static void TryDeviceIdLogin(Action success, Action fail, bool autoCreateAccount)
    {
        // An existing PlayFab session goes straight to success without a new login.
        if (PlayFabClientAPI.IsClientLoggedIn())
        {
            if (success != null)
            {
                success.Invoke();
            }
            return;
        }
        // Only Android and iOS are handled; on any other platform no login is made and neither
        // callback runs.
        if (UnityEngine.Application.platform == RuntimePlatform.Android)
        {
            PridaVia.CLogger.LogFormat("#gameserver# Try to login using android device id...");
            PlayFab.ClientModels.LoginWithAndroidDeviceIDRequest dvc_request = new PlayFab.ClientModels.LoginWithAndroidDeviceIDRequest();
            dvc_request.AndroidDevice = UnityEngine.SystemInfo.deviceModel;
            dvc_request.AndroidDeviceId = UnityEngine.SystemInfo.deviceUniqueIdentifier;
            dvc_request.OS = UnityEngine.SystemInfo.operatingSystem;
            // On Android, account creation is taken from setup.autoCreateAccount.
            dvc_request.CreateAccount = setup.autoCreateAccount;
            PlayFabClientAPI.LoginWithAndroidDeviceID(dvc_request, result =>
            {
                // The login result is cached in PlayerDataCache before the local user is loaded.
                PlayerDataCache.PlayerData = result;
                API.LoadLocalUser(() =>
                {
                    PerformSignedIn(Platform.NoPlatform);
                });
                if (success != null)
                    success.Invoke();
            },
            error =>
            {
                if (fail != null)
                    fail.Invoke();
            });
        }
        else if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PlayFab.ClientModels.LoginWithIOSDeviceIDRequest dvc_request = new PlayFab.ClientModels.LoginWithIOSDeviceIDRequest();
            dvc_request.DeviceModel = UnityEngine.SystemInfo.deviceModel;
            dvc_request.DeviceId = UnityEngine.SystemInfo.deviceUniqueIdentifier;
            dvc_request.OS = UnityEngine.SystemInfo.operatingSystem;
            // On iOS no account is created here.
            dvc_request.CreateAccount = false;
            PlayFabClientAPI.LoginWithIOSDeviceID(dvc_request, result =>
            {
                PlayerDataCache.PlayerData = result;
                API.LoadLocalUser(() =>
                {
                    PerformSignedIn(Platform.NoPlatform);
                });
                if (success != null)
                    success.Invoke();
            },
            error =>
            {
                if (fail != null)
                    fail.Invoke();
            });
        }
    }



	public static void RegisterForPush(string pushToken)
	{
        tryCount++;
		// This needs an active PlayFab session; the token check comes after it, so an empty token
		// with no session still logs this error.
		if (!PlayFabClientAPI.IsClientLoggedIn())
		{
			Debug.LogError("#gameserver# Can't register for notifications. User is offline");
			return;
		}
		if (string.IsNullOrEmpty(pushToken)) return;

		Debug.LogFormat("#gameserver#Registering token {0}", pushToken);
		// Registration uses PlayFab's Android push request and asks for a confirmation push.
		var request = new PlayFab.ClientModels.AndroidDevicePushNotificationRegistrationRequest
		{
			DeviceToken = pushToken,
            SendPushNotificationConfirmation = true,
			ConfirmationMessage = "Push notifications registered successfully"
		};

		PlayFabClientAPI.AndroidDevicePushNotificationRegistration(request, result =>
		{
			PridaVia.CLogger.Log("#gameserver#Registration for push notifications was successfull.");
		}, error =>
		{
			PridaVia.CLogger.LogError("#gameserver#Registration for push notifications failed.");
		});
	}


	public static void SignIn(Action<string> successCallBack = null, Action<string> failCallBack = null)
	{
		SignIn(defaultPlatform, successCallBack, failCallBack);
	}

	public static void SignOut(Action successCallBack = null, Action<string> failCallBack = null)
	{
		SignOut(defaultPlatform, successCallBack, failCallBack);
	}

	public static void SignIn(Platform platform, Action<string> successCallBack = null, Action<string> failCallBack = null)
	{
		try
		{
			// Only the first manager in setup.platforms whose Platform matches is used; with no
			// match nothing happens and no callback runs.
			foreach (PlatformManager manager in setup.platforms)
			{
				if (manager.Platform == platform)
				{
					PridaVia.CLogger.LogFormat("#gameserver# Start sign in by platform {0}",platform.ToString());
					manager.SignIn(successCallBack, failCallBack);
					break;
				}
			}
		}
		catch (GameServerException e)
		{
			// Only a GameServerException thrown while this call runs is caught here; it is logged
			// and its message goes to failCallBack.
			Debug.LogFormat("Authen failed: {0}", e.Message);
            if (failCallBack != null)
                failCallBack.Invoke(e.Message);
		}
	}

	public static void SignOut(Platform platform, Action successCallBack = null, Action<string> failCallBack = null)
	{
		try
		{
			foreach (PlatformManager manager in setup.platforms)
			{
				if (manager.Platform == platform)
				{
					manager.SignOut(successCallBack, failCallBack);
					break;
				}
			}
		}
		catch (GameServerException e)
		{
			// Here the exception is only logged, and failCallBack is not called.
			Debug.LogFormat("Authen failed: {0}", e.Message);
		}
	}

	public static void PerformSignedIn(Platform platform)
	{
		PridaVia.CLogger.LogFormat("#gameserver# perform signed in platform {0}", platform);
		// The event is raised synchronously, so listeners run before this returns.
		if (OnSignedIn != null)
		{
			OnSignedIn(platform);
		}
	}

	public static void PerformSignedOut(Platform platform)
	{
		PridaVia.CLogger.LogFormat("#gameserver# perform signed out platform {0}", platform);
		if (OnSignedOut != null)
		{
			OnSignedOut(platform);
		}
	}

	public static void PerformUserSynced()
	{
		PridaVia.CLogger.LogFormat("#gameserver# perform user synced platform {0}", platform);
		if (OnUserSynced != null)
		{
			OnUserSynced();
		}
	}

	public static void PerformFriendsAdded(int count, List<Beldera.Gameserver.Model.User> friends)
	{
		if (OnFriendsAdded != null)
		{
			OnFriendsAdded(count, friends);
		}
	}

	public static void Request<T>(string request, Action<T> success, Action<T> error = null, WWWForm postData = null) where T : Beldera.Gameserver.Model.IAPIResult, new ()
	{
		// Makes sure the request contains a '?', so "reports" becomes "reports?" and
		// "reports?id=1" is left as it is; the retry after login sends this amended string.
		if (!request.Contains("?")) request += "?";
		if (!IsAuthenticated)
		{
            // The login window is offered only when one exists and the active scene's name equals
            // setup.allowedSceneToLogin; otherwise only a warning is logged and neither callback
            // runs.
            if (LoginWindowManager.loginInstance != null && SceneManager.GetActiveScene().name.Equals(setup.allowedSceneToLogin))
            {
                LoginWindowManager.loginInstance.ShowLogin(
                    () =>
                    {
                        Connection.Instance.Request(request, success, error, postData);
                    },
                    () =>
                    {
                        // A cancel reaches error as a new T whose error field holds the message,
                        // so callers handle it as they would a server error.
                        if (error != null)
                            error(new T() { error = "Authentification canceled." });
                        Debug.LogWarningFormat("Sign canceled.");

                    }
                );
            }
            else Debug.LogWarningFormat("Not signed and login window not avaiable in scene.");
		}
        else
            Connection.Instance.Request(request, success, error, postData);
	}
}

	/// <summary>
	/// Json translation between platform id and playfab server id 
	/// </summary>
	[Serializable]
	public class IdTranslation
	{
		public string global;
		public string platform;

	}
}
