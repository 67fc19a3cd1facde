// Stand-in for the Facebook SDK for Unity: the logged-in user made from the device id, and the Graph API answers about
// that user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Facebook.Unity
{
    internal static class StandInIdentity
    {
        /// <summary>A 16-digit number made from a hash of SystemInfo.deviceUniqueIdentifier.</summary>
        public static string FacebookUserId
        {
            get
            {
                using (var sha = SHA1.Create())
                {
                    var hash = sha.ComputeHash(Encoding.UTF8.GetBytes("facebook:" + UnityEngine.SystemInfo.deviceUniqueIdentifier));
                    return "10" + (BitConverter.ToUInt64(hash, 0) % 100000000000000UL).ToString("D14");
                }
            }
        }

        public static string FacebookToken { get { return "EAAStandIn" + FacebookUserId; } }

        public static string NameOf(string userId) { return "Player" + userId.Substring(userId.Length - 4); }
    }

    internal static class StandInGraph
    {
        public static StandInResult Answer(string query, HttpMethod method)
        {
            var token = AccessToken.CurrentAccessToken;
            if (token == null)
                return Error("An active access token must be used to query information about the current user.", "OAuthException", 2500);

            var path = (query ?? "").Trim();
            var fields = new List<string>();
            var q = path.IndexOf('?');
            if (q >= 0)
            {
                foreach (var pair in path.Substring(q + 1).Split('&'))
                    if (pair.StartsWith("fields=", StringComparison.Ordinal))
                        fields.AddRange(Uri.UnescapeDataString(pair.Substring(7)).Split(',').Select(f => f.Trim()));
                path = path.Substring(0, q);
            }
            var parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (parts.Count > 0 && parts[0].Length > 1 && parts[0][0] == 'v' && char.IsDigit(parts[0][1]))
                parts.RemoveAt(0); // version prefix such as v2.8
            if (parts.Count == 0 || method != HttpMethod.GET)
                return Unsupported(method, string.Join("/", parts));

            if (parts[0] != "me" && parts[0] != token.UserId)
                return Error("(#803) Some of the aliases you requested do not exist: " + parts[0], "OAuthException", 803);

            // Only the user node itself is answered here; edges the real Graph API serves, such as
            // me/friends, get the unsupported-request error.
            if (parts.Count == 1)
            {
                var user = new Dictionary<string, object> { { "id", token.UserId } };
                // Fields other than name are never filled here, even when asked for, while the
                // real Graph API returns the requested fields it can.
                if (fields.Count == 0 || fields.Contains("name")) user["name"] = StandInIdentity.NameOf(token.UserId);
                return new StandInResult(user);
            }
            return Unsupported(method, string.Join("/", parts));
        }

        static StandInResult Unsupported(HttpMethod method, string path)
        {
            return Error("Unsupported " + method.ToString().ToLowerInvariant() + " request. Object with ID '" + path +
                         "' does not exist, cannot be loaded due to missing permissions, or does not support this operation.", "GraphMethodException", 100);
        }

        static StandInResult Error(string message, string type, long code)
        {
            var error = new Dictionary<string, object> { { "message", message }, { "type", type }, { "code", code } };
            return new StandInResult(new Dictionary<string, object> { { "error", error } }) { Error = message };
        }
    }
}
