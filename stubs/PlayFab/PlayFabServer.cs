// Stand-in for the PlayFab client SDK: an in-memory game server for the run (accounts, profiles, user data,
// statistics, leaderboards, friends), answering each call through its callbacks on the next frame.
// Not part of PlayFab's API: Reset, AddFriend and GetPushDeviceToken are server-side hooks for tests.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Internal;
using PlayFab.SharedModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabServer
    {
        const int DefaultResultsCount = 10;
        const int MaxResultsCount = 100;
        const int MaxDataKeysPerUpdate = 10;
        const int MinNameLength = 3;
        const int MaxNameLength = 25;

        internal sealed class Account
        {
            public string PlayFabId;
            public string DisplayName;
            public readonly SortedDictionary<string, UserDataRecord> Data = new SortedDictionary<string, UserDataRecord>(StringComparer.Ordinal);
            public readonly SortedDictionary<string, int> Statistics = new SortedDictionary<string, int>(StringComparer.Ordinal);
            public readonly List<string> Friends = new List<string>();
            public string PushDeviceToken;
        }

        sealed class Answer
        {
            public int Frame;
            public int Generation;
            public Action Deliver;
        }

        /// <summary>A call the server turns down; it becomes the PlayFabError of the error callback.</summary>
        sealed class Refusal : Exception
        {
            public readonly PlayFabErrorCode Code;
            public readonly Dictionary<string, List<string>> Details;

            public Refusal(PlayFabErrorCode code, string message, Dictionary<string, List<string>> details = null) : base(message)
            {
                Code = code;
                Details = details;
            }
        }

        static readonly object gate = new object();
        static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.Ordinal);
        static readonly Dictionary<string, Account> accountsByDevice = new Dictionary<string, Account>(StringComparer.Ordinal);
        static readonly List<Answer> answers = new List<Answer>();
        static string sessionPlayFabId;
        static int generation;
        static AnswerDelivery delivery;

        // ---- Hooks for tests (server side, not part of the client SDK) ----

        /// <summary>Forgets every account, its data, statistics and friends, the queued answers and the client's login.</summary>
        public static void Reset()
        {
            lock (gate)
            {
                accounts.Clear();
                accountsByDevice.Clear();
                answers.Clear();
                sessionPlayFabId = null;
                generation++;
            }
        }

        /// <summary>Puts friendPlayFabId on playFabId's friends list (one way, as a friend request accepted by the server).</summary>
        public static void AddFriend(string playFabId, string friendPlayFabId)
        {
            lock (gate)
            {
                Account player, friend;
                if (playFabId == null || !accounts.TryGetValue(playFabId, out player)) throw new ArgumentException("No account " + playFabId, "playFabId");
                if (friendPlayFabId == null || !accounts.TryGetValue(friendPlayFabId, out friend)) throw new ArgumentException("No account " + friendPlayFabId, "friendPlayFabId");
                if (player == friend) throw new ArgumentException("A player cannot be his own friend", "friendPlayFabId");
                if (!player.Friends.Contains(friend.PlayFabId)) player.Friends.Add(friend.PlayFabId);
            }
        }

        /// <summary>The Android push token registered for the player, or null.</summary>
        public static string GetPushDeviceToken(string playFabId)
        {
            lock (gate)
            {
                Account player;
                return playFabId != null && accounts.TryGetValue(playFabId, out player) ? player.PushDeviceToken : null;
            }
        }

        // ---- Calls from PlayFabClientAPI ----

        internal static bool IsClientLoggedIn()
        {
            lock (gate) return sessionPlayFabId != null && accounts.ContainsKey(sessionPlayFabId);
        }

        /// <summary>A login by device: finds (or, when asked to, makes) the account; the client is logged in once the answer arrives.</summary>
        internal static void LoginWithDevice(LoginIdentityProvider provider, string deviceId, bool? createAccount, PlayFabRequestCommon request,
            Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData)
        {
            lock (gate)
            {
                LoginResult result;
                try
                {
                    if (string.IsNullOrEmpty(deviceId)) throw Invalid(provider == LoginIdentityProvider.AndroidDevice ? "AndroidDeviceId" : "DeviceId", "The device id is required.");
                    var key = provider + ":" + deviceId;
                    Account account;
                    if (!accountsByDevice.TryGetValue(key, out account))
                    {
                        if (createAccount != true) throw new Refusal(PlayFabErrorCode.AccountNotFound, "User not found");
                        account = new Account { PlayFabId = NewPlayFabId(key) };
                        accounts.Add(account.PlayFabId, account);
                        accountsByDevice.Add(key, account);
                    }
                    result = new LoginResult
                    {
                        PlayFabId = account.PlayFabId,
                        Request = request,
                        CustomData = customData
                    };
                }
                catch (Refusal refusal)
                {
                    var error = ToError(refusal);
                    Enqueue(() => Invoke(errorCallback, error));
                    return;
                }
                Enqueue(() =>
                {
                    lock (gate)
                        if (accounts.ContainsKey(result.PlayFabId)) sessionPlayFabId = result.PlayFabId;
                    Invoke(resultCallback, result);
                });
            }
        }

        /// <summary>Any other call: refused unless logged in, else answered by the handler from the stored state.</summary>
        internal static void Call<TRequest, TResult>(TRequest request, Func<Account, TRequest, TResult> handler,
            Action<TResult> resultCallback, Action<PlayFabError> errorCallback, object customData)
            where TRequest : PlayFabRequestCommon, new()
            where TResult : PlayFabResultCommon
        {
            lock (gate)
            {
                TResult result;
                try
                {
                    Account caller;
                    if (sessionPlayFabId == null || !accounts.TryGetValue(sessionPlayFabId, out caller))
                        throw new Refusal(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                    var asked = request ?? new TRequest();
                    result = handler(caller, asked);
                    result.Request = asked;
                    result.CustomData = customData;
                }
                catch (Refusal refusal)
                {
                    var error = ToError(refusal);
                    Enqueue(() => Invoke(errorCallback, error));
                    return;
                }
                Enqueue(() => Invoke(resultCallback, result));
            }
        }

        /// <summary>Called by the delivery object each frame: hands over the answers queued before this frame, in order.</summary>
        internal static void Deliver()
        {
            List<Answer> due;
            lock (gate)
            {
                int frame = Time.frameCount;
                // Every answer is held until the first later frame on which Deliver runs, then
                // given in call order; the real SDK's answers come whenever the web request
                // finishes.
                due = answers.Where(a => a.Frame != frame).ToList();
                answers.RemoveAll(a => a.Frame != frame);
            }
            foreach (var answer in due)
            {
                // An answer to a call made before a Reset (by an earlier callback of this batch) is dropped.
                lock (gate)
                    if (answer.Generation != generation) continue;
                answer.Deliver();
            }
        }

        static void Enqueue(Action deliver)
        {
            answers.Add(new Answer { Frame = Time.frameCount, Generation = generation, Deliver = deliver });
            if (delivery != null) return;
            var go = new GameObject("PlayFab answers (stand-in server)");
            UnityEngine.Object.DontDestroyOnLoad(go);
            delivery = go.AddComponent<AnswerDelivery>();
        }

        static void Invoke<T>(Action<T> callback, T value)
        {
            if (callback == null) return;
            try
            {
                callback(value);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static PlayFabError ToError(Refusal refusal)
        {
            return new PlayFabError { Error = refusal.Code, ErrorMessage = refusal.Message, ErrorDetails = refusal.Details };
        }

        static Refusal Invalid(string field, string message)
        {
            var details = new Dictionary<string, List<string>> { { field, new List<string> { message } } };
            return new Refusal(PlayFabErrorCode.InvalidParams, "Invalid input parameters", details);
        }

        /// <summary>16 upper-case hex digits from a stable hash of the device key (FNV-1a, then mixed), unique among the accounts.</summary>
        static string NewPlayFabId(string deviceKey)
        {
            for (int attempt = 0; ; attempt++)
            {
                ulong hash = 14695981039346656037UL;
                foreach (char c in attempt == 0 ? deviceKey : deviceKey + "#" + attempt)
                {
                    hash ^= c;
                    hash *= 1099511628211UL;
                }
                hash = (hash ^ (hash >> 30)) * 0xBF58476D1CE4E5B9UL;
                hash = (hash ^ (hash >> 27)) * 0x94D049BB133111EBUL;
                hash ^= hash >> 31;
                var id = hash.ToString("X16");
                if (!accounts.ContainsKey(id)) return id;
            }
        }

        static Account Target(string playFabId, Account caller)
        {
            if (string.IsNullOrEmpty(playFabId)) return caller;
            Account account;
            if (!accounts.TryGetValue(playFabId, out account)) throw new Refusal(PlayFabErrorCode.AccountNotFound, "User not found");
            return account;
        }

        /// <summary>PlayerId and DisplayName always; statistics when asked for. No call sets an avatar or links an
        /// account on this server, so AvatarUrl stays null even when asked for, and LinkedAccounts empty.</summary>
        static PlayerProfileModel Profile(Account account, PlayerProfileViewConstraints constraints)
        {
            var profile = new PlayerProfileModel
            {
                PlayerId = account.PlayFabId,
                DisplayName = account.DisplayName,
                LinkedAccounts = new List<LinkedPlatformAccountModel>(),
                Statistics = new List<StatisticModel>()
            };
            if (constraints != null && constraints.ShowStatistics)
                foreach (var statistic in account.Statistics)
                    profile.Statistics.Add(new StatisticModel { Name = statistic.Key, Value = statistic.Value });
            return profile;
        }

        // ---- Profiles ----

        internal static GetPlayerProfileResult GetPlayerProfile(Account caller, GetPlayerProfileRequest request)
        {
            var target = Target(request.PlayFabId, caller);
            return new GetPlayerProfileResult { PlayerProfile = Profile(target, request.ProfileConstraints) };
        }

        internal static UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(Account caller, UpdateUserTitleDisplayNameRequest request)
        {
            var name = request.DisplayName;
            if (name == null || name.Length < MinNameLength || name.Length > MaxNameLength)
                throw Invalid("DisplayName", "The field DisplayName must be a string with a minimum length of " + MinNameLength + " and a maximum length of " + MaxNameLength + ".");
            if (accounts.Values.Any(a => a != caller && string.Equals(a.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
                throw new Refusal(PlayFabErrorCode.NameNotAvailable, "Name not available");
            caller.DisplayName = name;
            return new UpdateUserTitleDisplayNameResult { DisplayName = name };
        }

        // ---- User data ----

        /// <summary>Sets the keys (a null value removes one); at most 10 keys a call. The data is written with
        /// PlayFab's default permission, private.</summary>
        internal static UpdateUserDataResult UpdateUserData(Account caller, UpdateUserDataRequest request)
        {
            var data = request.Data ?? new Dictionary<string, string>();
            if (data.Count > MaxDataKeysPerUpdate)
                throw Invalid("Data", "At most " + MaxDataKeysPerUpdate + " keys can be updated in one call.");
            if (data.Keys.Any(string.IsNullOrEmpty))
                throw Invalid("Data", "Keys must not be empty.");
            foreach (var pair in data)
            {
                if (pair.Value == null) caller.Data.Remove(pair.Key);
                else caller.Data[pair.Key] = new UserDataRecord { Value = pair.Value };
            }
            return new UpdateUserDataResult();
        }

        /// <summary>The player's own data; another player's data only as far as it is public, and nothing the
        /// client writes here is public, so another player's keys come back empty.</summary>
        internal static GetUserDataResult GetUserData(Account caller, GetUserDataRequest request)
        {
            var target = Target(request.PlayFabId, caller);
            var result = new GetUserDataResult { Data = new Dictionary<string, UserDataRecord>() };
            if (target != caller) return result;
            foreach (var pair in target.Data)
            {
                if (request.Keys != null && !request.Keys.Contains(pair.Key)) continue;
                result.Data[pair.Key] = new UserDataRecord { Value = pair.Value.Value };
            }
            return result;
        }

        // ---- Statistics and leaderboards ----

        /// <summary>Each value posted replaces the player's old one (the "Last" aggregation).</summary>
        internal static UpdatePlayerStatisticsResult UpdatePlayerStatistics(Account caller, UpdatePlayerStatisticsRequest request)
        {
            if (request.Statistics == null || request.Statistics.Count == 0)
                throw Invalid("Statistics", "At least one statistic is required.");
            if (request.Statistics.Any(s => s == null || string.IsNullOrEmpty(s.StatisticName)))
                throw Invalid("Statistics", "Every statistic needs a StatisticName.");
            // Every post is accepted here; the real service refuses statistic posts from clients
            // unless the title's settings allow them.
            foreach (var update in request.Statistics) caller.Statistics[update.StatisticName] = update.Value;
            return new UpdatePlayerStatisticsResult();
        }

        internal static GetPlayerStatisticsResult GetPlayerStatistics(Account caller, GetPlayerStatisticsRequest request)
        {
            var result = new GetPlayerStatisticsResult { Statistics = new List<StatisticValue>() };
            foreach (var statistic in caller.Statistics)
                result.Statistics.Add(new StatisticValue { StatisticName = statistic.Key, Value = statistic.Value });
            return result;
        }

        internal static GetLeaderboardResult GetLeaderboard(Account caller, GetLeaderboardRequest request)
        {
            var ranked = Ranked(request.StatisticName, accounts.Values);
            int count = ResultsCount(request.MaxResultsCount);
            return new GetLeaderboardResult { Leaderboard = Entries(ranked, 0, count, request.StatisticName, request.ProfileConstraints) };
        }

        internal static GetLeaderboardAroundPlayerResult GetLeaderboardAroundPlayer(Account caller, GetLeaderboardAroundPlayerRequest request)
        {
            var ranked = Ranked(request.StatisticName, accounts.Values);
            int count = ResultsCount(request.MaxResultsCount);
            return new GetLeaderboardAroundPlayerResult
            {
                Leaderboard = Entries(ranked, AroundStart(ranked, caller, count), count, request.StatisticName, request.ProfileConstraints)
            };
        }

        /// <summary>The board of the player and the player's friends, centred on the player.</summary>
        internal static GetFriendLeaderboardAroundPlayerResult GetFriendLeaderboardAroundPlayer(Account caller, GetFriendLeaderboardAroundPlayerRequest request)
        {
            var pool = new List<Account> { caller };
            foreach (var id in caller.Friends)
            {
                Account friend;
                if (accounts.TryGetValue(id, out friend)) pool.Add(friend);
            }
            var ranked = Ranked(request.StatisticName, pool);
            int count = ResultsCount(request.MaxResultsCount);
            return new GetFriendLeaderboardAroundPlayerResult
            {
                Leaderboard = Entries(ranked, AroundStart(ranked, caller, count), count, request.StatisticName, request.ProfileConstraints)
            };
        }

        /// <summary>The players who have the statistic, by value descending, ties by PlayFabId.</summary>
        static List<Account> Ranked(string statisticName, IEnumerable<Account> pool)
        {
            if (string.IsNullOrEmpty(statisticName)) throw Invalid("StatisticName", "StatisticName is required.");
            return pool.Where(a => a.Statistics.ContainsKey(statisticName))
                .OrderByDescending(a => a.Statistics[statisticName])
                .ThenBy(a => a.PlayFabId, StringComparer.Ordinal)
                .ToList();
        }

        static int ResultsCount(int? requested)
        {
            int count = requested ?? DefaultResultsCount;
            if (count < 0 || count > MaxResultsCount)
                throw Invalid("MaxResultsCount", "MaxResultsCount must be between 0 and " + MaxResultsCount + ".");
            return count;
        }

        /// <summary>Where a window of count entries centred on the player starts, kept inside the board. A player
        /// without the statistic is not on the board; the window then shows its end.</summary>
        static int AroundStart(List<Account> ranked, Account target, int count)
        {
            int index = ranked.IndexOf(target);
            int last = Math.Max(0, ranked.Count - count);
            if (index < 0) return last;
            return Math.Max(0, Math.Min(index - (count - 1) / 2, last));
        }

        static List<PlayerLeaderboardEntry> Entries(List<Account> ranked, int start, int count, string statisticName, PlayerProfileViewConstraints constraints)
        {
            var entries = new List<PlayerLeaderboardEntry>();
            for (int i = start; i < ranked.Count && i < start + count; i++)
            {
                var account = ranked[i];
                entries.Add(new PlayerLeaderboardEntry
                {
                    Position = i,
                    PlayFabId = account.PlayFabId,
                    DisplayName = account.DisplayName,
                    StatValue = account.Statistics[statisticName],
                    Profile = Profile(account, constraints)
                });
            }
            return entries;
        }

        // ---- Friends ----

        internal static GetFriendsListResult GetFriendsList(Account caller, GetFriendsListRequest request)
        {
            var result = new GetFriendsListResult { Friends = new List<FriendInfo>() };
            foreach (var id in caller.Friends)
            {
                Account friend;
                if (!accounts.TryGetValue(id, out friend)) continue;
                result.Friends.Add(new FriendInfo { FriendPlayFabId = friend.PlayFabId, TitleDisplayName = friend.DisplayName, Profile = Profile(friend, null) });
            }
            return result;
        }

        // ---- Cloud script and push notifications ----

        /// <summary>This server has no Cloud Script, so every function is missing.</summary>
        internal static ExecuteCloudScriptResult ExecuteCloudScript(Account caller, ExecuteCloudScriptRequest request)
        {
            if (string.IsNullOrEmpty(request.FunctionName)) throw Invalid("FunctionName", "FunctionName is required.");
            throw new Refusal(PlayFabErrorCode.CloudScriptNotFound,
                "Cloud Script function '" + request.FunctionName + "' was not found: no Cloud Script is deployed on this server");
        }

        internal static AndroidDevicePushNotificationRegistrationResult AndroidDevicePushNotificationRegistration(Account caller, AndroidDevicePushNotificationRegistrationRequest request)
        {
            if (string.IsNullOrEmpty(request.DeviceToken)) throw Invalid("DeviceToken", "DeviceToken is required.");
            caller.PushDeviceToken = request.DeviceToken;
            return new AndroidDevicePushNotificationRegistrationResult();
        }
    }
}
