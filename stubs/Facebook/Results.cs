// Stand-in for the Facebook SDK for Unity: the result types its callbacks answer with, and the access token of a login.
using System;
using Newtonsoft.Json;

namespace Facebook.Unity
{
    public interface IResult
    {
        /// <summary>Null or empty when the call succeeded.</summary>
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    public interface IAppInviteResult : IResult
    {
    }

    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        /// <summary>The token of the logged-in user; null when nobody is logged in.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
    }

    /// <summary>One result type for every call; RawResult is the answer written as JSON.</summary>
    internal class StandInResult : ILoginResult, IGraphResult, IShareResult, IAppInviteResult
    {
        public StandInResult(object raw)
        {
            RawResult = JsonConvert.SerializeObject(raw);
        }

        public string Error { get; set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
    }
}
