// Stand-in for VoxelBusters Cross Platform Native Plugins' game services (Google Play Games on the phone): sign-in succeeds
// as a player made from the device id, scores and achievement progress are recorded (see GameServicesTestHooks).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace VoxelBusters.NativePlugins
{
    /// <summary>Every callback is answered directly, within the call.</summary>
    public class GameServices
    {
        public delegate void LoadAchievementsCompletion(Achievement[] _achievements, string _error);

        const string notAuthenticated = "The local user is not authenticated.";

        readonly LocalUser localUser = new LocalUser();
        internal readonly List<Score> reportedScores = new List<Score>();
        internal readonly List<Achievement> reportedProgress = new List<Achievement>();

        public bool IsAvailable() { return true; }

        public LocalUser LocalUser { get { return localUser; } }

        public void ReportScoreWithGlobalID(string _leaderboardGID, long _score, Score.ReportScoreCompletion _onCompletion)
        {
            Report(_leaderboardGID, _score, _onCompletion);
        }

        /// <summary>_progressPercentage runs from 0 to 100.</summary>
        public void ReportProgressWithGlobalID(string _achievementGID, double _progressPercentage, Achievement.ReportProgressCompletion _onCompletion)
        {
            Report(_achievementGID, _progressPercentage, _onCompletion);
        }

        /// <summary>The latest progress of each achievement reported so far.</summary>
        public void LoadAchievements(LoadAchievementsCompletion _onCompletion)
        {
            if (_onCompletion == null) return;
            if (!localUser.IsAuthenticated) { _onCompletion(null, notAuthenticated); return; }
            var latest = reportedProgress.GroupBy(a => a.GlobalIdentifier).Select(g => g.Last()).ToArray();
            _onCompletion(latest, null);
        }

        void Report(string leaderboard, long value, Score.ReportScoreCompletion onCompletion)
        {
            if (!localUser.IsAuthenticated) { if (onCompletion != null) onCompletion(false, notAuthenticated); return; }
            reportedScores.Add(new Score(leaderboard, value, localUser.Identifier));
            if (onCompletion != null) onCompletion(true, null);
        }

        void Report(string achievement, double percentage, Achievement.ReportProgressCompletion onCompletion)
        {
            if (!localUser.IsAuthenticated) { if (onCompletion != null) onCompletion(false, notAuthenticated); return; }
            reportedProgress.Add(new Achievement(achievement, percentage));
            if (onCompletion != null) onCompletion(true, null);
        }
    }

    public class User
    {
        internal User(string identifier, string name)
        {
            Identifier = identifier;
            Name = name;
        }

        public string Identifier { get; internal set; }
        public string Name { get; internal set; }
        public string Alias { get { return Name; } }

        public override string ToString() { return string.Format("User(Identifier: {0}, Name: {1})", Identifier, Name); }
    }

    public class LocalUser : User
    {
        public delegate void AuthenticationCompletion(bool _success, string _error);

        public delegate void SignOutCompletion(bool _success, string _error);

        internal LocalUser() : base(null, null) { }

        public bool IsAuthenticated { get; private set; }

        public bool IsUnderAge { get { return false; } }

        /// <summary>Signs in as "g" + 20 digits made from the device id, named "Player" + its last four digits,
        /// unless GameServicesTestHooks makes this attempt fail or be cancelled.</summary>
        public void Authenticate(AuthenticationCompletion _onCompletion)
        {
            string error = null;
            if (GameServicesTestHooks.NextAuthenticationFails)
            {
                GameServicesTestHooks.NextAuthenticationFails = false;
                error = "Sign-in failed.";
            }
            else if (GameServicesTestHooks.NextAuthenticationCancelled)
            {
                GameServicesTestHooks.NextAuthenticationCancelled = false;
                error = "Sign-in was cancelled by the user.";
            }
            else
            {
                Identifier = PlayerId();
                Name = "Player" + Identifier.Substring(Identifier.Length - 4);
                IsAuthenticated = true;
            }
            if (_onCompletion != null) _onCompletion(error == null, error);
        }

        public void SignOut(SignOutCompletion _onCompletion)
        {
            IsAuthenticated = false;
            Identifier = Name = null;
            if (_onCompletion != null) _onCompletion(true, null);
        }

        static string PlayerId()
        {
            using (var sha = SHA1.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes("gameservices:" + UnityEngine.SystemInfo.deviceUniqueIdentifier));
                return "g" + (BitConverter.ToUInt64(hash, 0) % 10000000000UL).ToString("D10") +
                       (BitConverter.ToUInt64(hash, 8) % 10000000000UL).ToString("D10");
            }
        }
    }

    public class Score
    {
        public delegate void ReportScoreCompletion(bool _success, string _error);

        internal Score(string leaderboardGID, long value, string userID)
        {
            LeaderboardGlobalID = LeaderboardID = leaderboardGID;
            Value = value;
            UserID = userID;
            Date = DateTime.Now;
        }

        public string LeaderboardGlobalID { get; private set; }
        public string LeaderboardID { get; private set; }
        public long Value { get; private set; }
        public string UserID { get; private set; }
        public DateTime Date { get; private set; }

        public override string ToString() { return string.Format("Score({0}: {1})", LeaderboardGlobalID, Value); }
    }

    public class Achievement
    {
        public delegate void ReportProgressCompletion(bool _success, string _error);

        internal Achievement(string achievementGID, double percentage)
        {
            GlobalIdentifier = Identifier = achievementGID;
            PercentageCompleted = percentage;
            LastReportedDate = DateTime.Now;
        }

        public string GlobalIdentifier { get; private set; }
        public string Identifier { get; private set; }
        public double PercentageCompleted { get; private set; }
        public bool Completed { get { return PercentageCompleted >= 100.0; } }
        public DateTime LastReportedDate { get; private set; }

        public override string ToString() { return string.Format("Achievement({0}: {1}%)", GlobalIdentifier, PercentageCompleted); }
    }

    /// <summary>Only declared by the game (as a field it never fills); nothing here hands one out.</summary>
    public class ExternalAuthenticationCredentials
    {
    }

    /// <summary>The switches only a test sets (a failing or cancelled next sign-in) and what was reported.</summary>
    public static class GameServicesTestHooks
    {
        /// <summary>The next Authenticate answers (false, error) and signs nobody in; cleared by that attempt.</summary>
        public static bool NextAuthenticationFails;

        /// <summary>The next Authenticate answers (false, "...cancelled...") and signs nobody in; cleared by that attempt.</summary>
        public static bool NextAuthenticationCancelled;

        /// <summary>Every score reported while signed in, in order.</summary>
        public static IReadOnlyList<Score> ReportedScores { get { return NPBinding.GameServices.reportedScores.AsReadOnly(); } }

        /// <summary>Every achievement progress reported while signed in, in order.</summary>
        public static IReadOnlyList<Achievement> ReportedAchievementProgress { get { return NPBinding.GameServices.reportedProgress.AsReadOnly(); } }

        /// <summary>Back to the start: hooks cleared, nobody signed in, nothing reported.</summary>
        public static void Reset()
        {
            NextAuthenticationFails = NextAuthenticationCancelled = false;
            NPBinding.ResetGameServices();
        }
    }
}
