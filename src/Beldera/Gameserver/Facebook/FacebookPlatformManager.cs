using System;
using System.Collections.Generic;
using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;
using Facebook.Unity;
using AdvancedInspector;

namespace Beldera.Gameserver.Facebook
{
    /// <summary>
    /// Facebook settings asset; it is listed in GameserverSettings.platforms and registered by
    /// GameserverManager.init.
    /// </summary>
    [CreateAssetMenu(fileName = "GAMESERVER_FACEBOOK", menuName = "Beldera/Gameserver/Facebook settings")]
    public class FacebookPlatformManager : PlatformManager
    {
        public string[] facebook_permissions;

        public string inviteLink = "";

        public int facebookLinkBonus = 1000;

        public int rewardPerFriend = 100;
        /// <summary>
        /// Key name for the Facebook link bonus.
        /// </summary>
        public const string facebookBonusKey = "fbbonus";

        /// <summary>
        /// Shared by every instance because it is static.
        /// </summary>
        [AdvancedInspector.Inspect()]
        static FacebookData data = new FacebookData();

        [AdvancedInspector.Inspect()]
        static object lastSerialisedResult;

        static bool _inited, _initialising = false;

        static bool notifcationSentInThisSession = false;

        static bool friendsCountChecked = false;

        static bool signed = false;

        /// <summary>
        /// Cached profile image urls, shared across instances.
        /// </summary>
        static readonly Dictionary<String, String> imageUrlCache = new Dictionary<String, String>();

        /// <summary>
        /// Not serialized, so it resets to false on each load until checked again.
        /// </summary>
        [NonSerialized]
        private bool isUserAuthorised = false;

        /// <summary>
        /// Subscribes in the constructor so the authorisation check reruns on each user sync; every
        /// instance created adds another handler.
        /// </summary>
        public FacebookPlatformManager() : base()
        {
            GameserverManager.OnUserSynced += CheckIfUserIsAuthorised;
        }

        static void init(InitDelegate afterInit)
        {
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
            // Passes no callback after initialisation.
            init(null);
        }

        public override void SignIn(Action<string> successCallBack = null, Action<string> failCallBack = null)
        {
        }

        public override void ForceLinkAcount()
        {
        }

        void HandleLoginResult(ILoginResult result, Action<string> successCallBack = null, Action<string> failCallBack = null)
        {
        }


        void SignToPlayfab(global::Facebook.Unity.AccessToken accessToken, Action<string> successCallBack = null, Action<string> failCallBack = null)
        {
        }

        protected override void LoginOrLinkOperations()
        {
        }

        static void HandleResult(IResult result, Action<string> successCallBack = null, Action<string> failCallBack = null)
        {
        }


        public override void SignOut(Action successCallBack = null, Action<string> failCallBack = null)
        {
        }

        public void GetLocalUserInfo()
        {
        }

        public void InviteFriends(Action<string> success = null)
        {
        }


        public override void GetProfileImageUrl(Beldera.Gameserver.Model.User user, Action<string> onLoad)
        {
        }

        public static void GetProfileImageUrl(string fbId, Action<string> onLoad)
        {
        }

        /// <summary>
        /// Only users whose platform data holds a Facebook entry can be authorised.
        /// </summary>
        public override bool CanBeAuthorised()
        {
            return GameserverManager.LocalUser.platformData.ContainsKey(Platform.Facebook);
        }

        public override bool IsUserAuthorised()
        {
            return isUserAuthorised;
        }

        /// <summary>
        /// Parameterless overload that fits the OnUserSynced event.
        /// </summary>
        void CheckIfUserIsAuthorised()
        {
            CheckIfUserIsAuthorised(null, null);
        }

        public override void CheckIfUserIsAuthorised(Action ifAuthorised, Action ifUnathorised=null)
        {
        }

        public static void CallApi(string request, Action<string> callback)
        {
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
