// Stand-in for the Facebook SDK for Unity: the result types its callbacks answer with, and the access token of a login.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        /// <summary>Null or empty when the call succeeded.</summary>
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        IList<object> ResultList { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public interface IAppInviteResult : IResult
    {
    }

    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions, DateTime? lastRefresh)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions;
            LastRefresh = lastRefresh;
        }

        /// <summary>The token of the logged-in user; null when nobody is logged in.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
        public DateTime? LastRefresh { get; private set; }

        public override string ToString()
        {
            return string.Format("AccessToken(UserId: {0}, ExpirationTime: {1:u}, Permissions: {2})", UserId, ExpirationTime,
                string.Join(",", Permissions ?? new string[0]));
        }
    }

    /// <summary>One result type for every call; ResultDictionary is the raw JSON read back.</summary>
    internal class StandInResult : ILoginResult, IGraphResult, IShareResult, IAppInviteResult
    {
        public StandInResult(string raw)
        {
            RawResult = raw;
            ResultDictionary = StandInJson.Deserialize(raw) as IDictionary<string, object>;
        }

        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public IList<object> ResultList { get; set; }
        public string PostId { get; set; }

        public override string ToString()
        {
            return RawResult;
        }
    }
}
