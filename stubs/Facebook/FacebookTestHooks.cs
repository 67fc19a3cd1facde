// Stand-in for the Facebook SDK for Unity: the switches only a test sets (a failing or cancelled next login) and
// the links shared so far.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FacebookTestHooks
    {
        /// <summary>The next login answers with an Error and logs nobody in; cleared by that login.</summary>
        public static bool NextLoginFails;

        /// <summary>The next login answers Cancelled and logs nobody in; cleared by that login.</summary>
        public static bool NextLoginCancelled;

        internal static readonly List<Uri> shares = new List<Uri>();

        /// <summary>The link of every FB.ShareLink call, in order.</summary>
        public static IReadOnlyList<Uri> SharedLinks { get { return shares.AsReadOnly(); } }

        /// <summary>Back to the start: hooks cleared, nobody logged in, FB not initialised.</summary>
        public static void Reset()
        {
            NextLoginFails = NextLoginCancelled = false;
            shares.Clear();
            FB.Reset();
        }
    }
}
