// Stand-in for VoxelBusters Cross Platform Native Plugins' game services (Google Play Games on the phone): sign-in succeeds
// as a player made from the device id, achievement progress is recorded (see GameServicesTestHooks).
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
    }

    public class LocalUser : User
    {
        public delegate void AuthenticationCompletion(bool _success, string _error);

        public delegate void SignOutCompletion(bool _success, string _error);

        internal LocalUser() : base(null, null) { }

        public bool IsAuthenticated { get; private set; }

        /// <summary>Signs in as "g" + 20 digits made from the device id, named "Player" + its last four digits.</summary>
        public void Authenticate(AuthenticationCompletion _onCompletion)
        {
            Identifier = PlayerId();
            Name = "Player" + Identifier.Substring(Identifier.Length - 4);
            IsAuthenticated = true;
            if (_onCompletion != null) _onCompletion(true, null);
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
    }

    public class Achievement
    {
        public delegate void ReportProgressCompletion(bool _success, string _error);

        internal Achievement(string achievementGID, double percentage)
        {
            GlobalIdentifier = achievementGID;
            PercentageCompleted = percentage;
        }

        public string GlobalIdentifier { get; private set; }
        public double PercentageCompleted { get; private set; }
    }

    /// <summary>Only declared by the game (as a field it never fills); nothing here hands one out.</summary>
    public class ExternalAuthenticationCredentials
    {
    }

    /// <summary>What was reported.</summary>
    public static class GameServicesTestHooks
    {
        /// <summary>Every achievement progress reported while signed in, in order.</summary>
        public static IReadOnlyList<Achievement> ReportedAchievementProgress { get { return NPBinding.GameServices.reportedProgress.AsReadOnly(); } }

        /// <summary>Back to the start: nobody signed in, nothing reported.</summary>
        public static void Reset()
        {
            NPBinding.ResetGameServices();
        }
    }
}
