// Stand-in for the Facebook SDK for Unity: the switches only a test sets (a failing or cancelled next login, the
// user's friends) and the links shared so far.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FacebookTestHooks
    {
        public class Friend
        {
            public Friend(string id, string name) { Id = id; Name = name; }
            public string Id { get; private set; }
            public string Name { get; private set; }
        }

        public class Share
        {
            internal Share(Uri link, string title, string description, Uri photo, string postId)
            {
                Link = link; Title = title; Description = description; Photo = photo; PostId = postId;
            }
            public Uri Link { get; private set; }
            public string Title { get; private set; }
            public string Description { get; private set; }
            public Uri Photo { get; private set; }
            public string PostId { get; private set; }
        }

        /// <summary>The next login answers with an Error and logs nobody in; cleared by that login.</summary>
        public static bool NextLoginFails;

        /// <summary>The next login answers Cancelled and logs nobody in; cleared by that login.</summary>
        public static bool NextLoginCancelled;

        /// <summary>The logged-in user's friends as the Graph API lists them ("me/friends"); empty unless a test fills it.</summary>
        public static readonly List<Friend> Friends = new List<Friend>();

        internal static readonly List<Share> shares = new List<Share>();

        /// <summary>Every FB.ShareLink call, in order.</summary>
        public static IReadOnlyList<Share> SharedLinks { get { return shares.AsReadOnly(); } }

        /// <summary>Back to the start: hooks cleared, nobody logged in, FB not initialised.</summary>
        public static void Reset()
        {
            NextLoginFails = NextLoginCancelled = false;
            Friends.Clear();
            shares.Clear();
            FB.Reset();
        }
    }
}
