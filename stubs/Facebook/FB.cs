// Stand-in for the Facebook SDK for Unity: FB.Init succeeds, a login succeeds as a user made from the device id,
// the Graph API answers about that user, and sharing succeeds.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    /// <summary>Every callback is answered directly, within the call.</summary>
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return IsInitialized && AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // The permissions are ignored here; the real SDK asks the player to grant them in a
            // dialog.
            LogIn(callback);
        }

        public static void LogOut()
        {
            CheckInit();
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>Graph API: "me" or the user's own id; anything else answers a Graph error.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            CheckInit();
            // formData is ignored here; the real SDK sends it with the request.
            var result = StandInGraph.Answer(query, method);
            if (callback != null) callback(result);
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null,
            FacebookDelegate<IShareResult> callback = null)
        {
            CheckInit();
            // No share dialog appears here, and the callback always reports a post.
            FacebookTestHooks.shares.Add(contentURL);
            var raw = new Dictionary<string, object> { { "posted", true } };
            if (callback != null) callback(new StandInResult(raw));
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                CheckInit();
                // No invite dialog appears here, and completion is always reported.
                var raw = new Dictionary<string, object> { { "didComplete", true } };
                if (callback != null) callback(new StandInResult(raw));
            }
        }

        static void LogIn(FacebookDelegate<ILoginResult> callback)
        {
            CheckInit();
            StandInResult result;
            if (FacebookTestHooks.NextLoginFails)
            {
                FacebookTestHooks.NextLoginFails = false;
                const string message = "Facebook login failed.";
                result = new StandInResult(new Dictionary<string, object> { { "error", message } }) { Error = message };
            }
            else if (FacebookTestHooks.NextLoginCancelled)
            {
                FacebookTestHooks.NextLoginCancelled = false;
                result = new StandInResult(new Dictionary<string, object> { { "cancelled", true } }) { Cancelled = true };
            }
            else
            {
                var token = new AccessToken(StandInIdentity.FacebookToken, StandInIdentity.FacebookUserId);
                AccessToken.CurrentAccessToken = token;
                var raw = new Dictionary<string, object> { { "access_token", token.TokenString }, { "user_id", token.UserId } };
                result = new StandInResult(raw) { AccessToken = token };
            }
            if (callback != null) callback(result);
        }

        static void CheckInit()
        {
            if (!IsInitialized)
                throw new InvalidOperationException("Facebook object is not yet loaded.  Did you call FB.Init()?");
        }

        /// <summary>
        /// Not part of the SDK: undoes Init and any login.
        /// </summary>
        internal static void Reset()
        {
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
        }
    }
}
