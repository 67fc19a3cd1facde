// Replacement for RestSharp.Contrib's HttpUtility: only the HTML decoding that the game calls, done by System.Net.WebUtility.
using System.Net;

namespace RestSharp.Contrib
{
    public static class HttpUtility
    {
        public static string HtmlDecode(string s)
        {
            return s == null ? null : WebUtility.HtmlDecode(s);
        }
    }
}
