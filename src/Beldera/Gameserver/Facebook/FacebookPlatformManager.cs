/*
 * Connects the Facebook SDK to the game server as one PlatformManager asset. Every SDK use goes
 * through the static init, which runs FB.Init once and then runs its callback. Sign-in goes from
 * the Facebook login to a device-id login on the game server, then to LoginOrLinkOperations, which
 * attaches the shared FacebookData to the local user, stores the Facebook id, fetches the profile
 * and raises the signed-in event. Graph reads go through CallApi, and profile picture URLs are
 * cached per Facebook id. Every user sync re-checks authorisation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;
using Facebook.Unity;
using AdvancedInspector;

namespace Beldera.Gameserver.Facebook
{
    [CreateAssetMenu(fileName = "GAMESERVER_FACEBOOK", menuName = "Beldera/Gameserver/Facebook settings")]
    public class FacebookPlatformManager : PlatformManager
    {
        public string[] facebook_permissions;

        public string inviteLink = "";

        public int facebookLinkBonus = 1000;

        public int rewardPerFriend = 100;
        public const string facebookBonusKey = "fbbonus";

        [AdvancedInspector.Inspect()]
        static FacebookData data = new FacebookData();

        [AdvancedInspector.Inspect()]
        static object lastSerialisedResult;

        /// <summary>
        /// _initialising marks an FB.Init in flight, and together with _inited it stops the SDK
        /// from being initialised twice.
        /// </summary>
        static bool _inited, _initialising = false;

        static bool notifcationSentInThisSession = false;

        static bool friendsCountChecked = false;

        /// <summary>
        /// Set only after both the Facebook login and the game-server device login succeed, and
        /// cleared by SignOut.
        /// </summary>
        static bool signed = false;

        /// <summary>
        /// Maps a Facebook id to its picture URL; only successful lookups are added, and nothing
        /// here removes an entry.
        /// </summary>
        static readonly Dictionary<String, String> imageUrlCache = new Dictionary<String, String>();

        [NonSerialized]
        private bool isUserAuthorised = false;

        public FacebookPlatformManager() : base()
        {
            // Every user sync re-runs the authorisation check with no callbacks, which keeps
            // isUserAuthorised current.
            GameserverManager.OnUserSynced += CheckIfUserIsAuthorised;
        }

        static void init(InitDelegate afterInit)
        {
            if (_inited)
            {
                if (afterInit != null) afterInit();
                return;
            }
            // A call made while FB.Init is still running returns here and drops its afterInit
            // instead of queuing it; for example, SignIn called straight after Init can do
            // nothing.
            if (_initialising) return;
            _initialising = true;
            FB.Init(() =>
            {
                _inited = true;
                _initialising = false;
                if (afterInit != null) afterInit();
            });
        }


        public override bool IsSigned
        {
            get
            {
                return signed;
            }
        }

        public override Platform Platform
        {
            get
            {
                return Platform.Facebook;
            }
        }

        public override void Init()
        {
            init(null);
        }

        public override void SignIn(Action<string> successCallBack = null, Action<string> failCallBack = null)
        {
            // The login starts only after the SDK is ready, and its result goes on with both
            // callbacks.
            init(() => FB.LogInWithReadPermissions(facebook_permissions, result => HandleLoginResult(result, successCallBack, failCallBack)));
        }

        public override void ForceLinkAcount()
        {
            // Re-runs the linking steps only after a full sign-in has set signed.
            if (signed) LoginOrLinkOperations();
        }

        void HandleLoginResult(ILoginResult result, Action<string> successCallBack = null, Action<string> failCallBack = null)
        {
            // A cancel reports its own message, and any non-empty error reports that error text.
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
                if (failCallBack != null) failCallBack(result.Cancelled ? "Facebook login cancelled." : result.Error);
                return;
            }
            SignToPlayfab(result.AccessToken, successCallBack, failCallBack);
        }

        /// <summary>
        /// Signs in to the game server with the device, then links the Facebook account to it.
        /// </summary>
        void SignToPlayfab(global::Facebook.Unity.AccessToken accessToken, Action<string> successCallBack = null, Action<string> failCallBack = null)
        {
            // Off Android and iOS, the device login calls neither callback unless a PlayFab
            // session already exists, so neither callback here runs either.
            GameserverManager.TryDeviceIdLogin(() =>
            {
                // The id and signed flag are set before LoginOrLinkOperations, which stores
                // data.id on the server.
                data.id = accessToken.UserId;
                signed = true;
                LoginOrLinkOperations();
                if (successCallBack != null) successCallBack(accessToken.UserId);
            }, () =>
            {
                if (failCallBack != null) failCallBack("Game server login failed.");
            }, GameserverManager.setup.autoCreateAccount);
        }

        protected override void LoginOrLinkOperations()
        {
            // The signed-in event below is raised before the profile request answers, so listeners
            // may find userInfo not yet filled.
            GameserverManager.LocalUser.AddPlatformData(data);
            API.SetData("fb_id", data.id);
            GetLocalUserInfo();
            GameserverManager.PerformSignedIn(Platform.Facebook);
        }

        static void HandleResult(IResult result, Action<string> successCallBack = null, Action<string> failCallBack = null)
        {
            // A null or empty error counts as success and passes RawResult on; otherwise the error
            // goes to failCallBack if one is given.
            if (string.IsNullOrEmpty(result.Error))
            {
                if (successCallBack != null) successCallBack(result.RawResult);
            }
            else if (failCallBack != null)
            {
                failCallBack(result.Error);
            }
        }


        public override void SignOut(Action successCallBack = null, Action<string> failCallBack = null)
        {
            FB.LogOut();
            signed = false;
            GameserverManager.LocalUser.RemovePlatformData(data);
            GameserverManager.PerformSignedOut(Platform.Facebook);
            if (successCallBack != null) successCallBack();
        }

        /// <summary>
        /// Reads the signed-in user's Facebook profile and takes their name for the game when they have none.
        /// </summary>
        public void GetLocalUserInfo()
        {
            CallApi("/me?fields=id,name", raw =>
            {
                // A failed Graph call gives null here, and the stored profile stays as it was.
                if (raw == null) return;
                data.userInfo = JsonUtility.FromJson<FBUserInfo>(raw);
                API.UpdateNameIfEmpty(data.userInfo.name);
            });
        }

        public void InviteFriends(Action<string> success = null)
        {
            // Also waits for init, and the invite result reaches success only when it has no
            // error.
            init(() => FB.Mobile.AppInvite(new Uri(inviteLink), null, result => HandleResult(result, success)));
        }


        public override void GetProfileImageUrl(Beldera.Gameserver.Model.User user, Action<string> onLoad)
        {
            // A user with no Facebook data gets no answer.
            if (user.platformData.ContainsKey(Platform.Facebook))
            {
                GetProfileImageUrl(user.platformData[Platform.Facebook].id, onLoad);
            }
        }

        /// <summary>
        /// Answers only when Facebook gives a picture.
        /// </summary>
        public static void GetProfileImageUrl(string fbId, Action<string> onLoad)
        {
            // A cached URL is answered at once, inside this call.
            if (imageUrlCache.ContainsKey(fbId))
            {
                onLoad(imageUrlCache[fbId]);
                return;
            }
            // Two lookups for the same uncached id both call Facebook, and the later answer
            // overwrites the cache entry.
            CallApi("/" + fbId + "?fields=picture", raw =>
            {
                if (raw == null) return;
                var info = JsonUtility.FromJson<FBUserInfo>(raw);
                // With no picture nothing is cached and onLoad is not called, so the next lookup
                // asks Facebook again.
                if (info.picture == null || info.picture.data == null) return;
                imageUrlCache[fbId] = info.picture.data.url;
                onLoad(info.picture.data.url);
            });
        }

        public override bool CanBeAuthorised()
        {
            return GameserverManager.LocalUser.platformData.ContainsKey(Platform.Facebook);
        }

        public override bool IsUserAuthorised()
        {
            return isUserAuthorised;
        }

        void CheckIfUserIsAuthorised()
        {
            CheckIfUserIsAuthorised(null, null);
        }

        public override void CheckIfUserIsAuthorised(Action ifAuthorised, Action ifUnathorised=null)
        {
            init(() =>
            {
                // This needs both a live Facebook session and Facebook data on the local user; if
                // either is missing, the user is unauthorised.
                isUserAuthorised = FB.IsLoggedIn && CanBeAuthorised();
                var next = isUserAuthorised ? ifAuthorised : ifUnathorised;
                if (next != null) next();
            });
        }

        /// <summary>
        /// A Graph API read; the callback gets the answer's JSON, or null when it failed.
        /// </summary>
        public static void CallApi(string request, Action<string> callback)
        {
            // The error branch turns any failure into callback(null), so callers must check for
            // null, as GetLocalUserInfo does.
            init(() => FB.API(request, HttpMethod.GET, result => HandleResult(result, callback, error => callback(null))));
        }

        public override void UpdateAchievement(string achievement, float progress)
        {
        }

        public override void UpdateAchievements(Dictionary<string, float> achievements)
        {
        }

        public override void AddScore(string leaderboardId, int value)
        {
        }
    }
}
