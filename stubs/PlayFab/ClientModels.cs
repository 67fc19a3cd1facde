// Stand-in for the PlayFab client SDK: the request, result and model classes of the client calls the game makes.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    // ---- Logins ----

    [Serializable]
    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string AndroidDevice;
        public string AndroidDeviceId;
        public string OS;
        /// <summary>True makes an account for a device the server does not know yet.</summary>
        public bool? CreateAccount;
    }

    [Serializable]
    public class LoginWithIOSDeviceIDRequest : PlayFabRequestCommon
    {
        public string DeviceModel;
        public string DeviceId;
        public string OS;
        public bool? CreateAccount;
    }

    [Serializable]
    public class LoginResult : PlayFabResultCommon
    {
        /// <summary>
        /// The real LoginResult also carries SessionTicket, NewlyCreated and other fields that are
        /// missing here.
        /// </summary>
        public string PlayFabId;
    }

    // ---- Accounts and profiles ----

    public enum LoginIdentityProvider
    {
        /// <summary>
        /// Only four providers, in an order of their own; the real enum has many more members, so
        /// these numeric values differ from PlayFab's.
        /// </summary>
        Facebook,
        GooglePlay,
        IOSDevice,
        AndroidDevice
    }

    [Serializable]
    public class LinkedPlatformAccountModel
    {
        public LoginIdentityProvider? Platform;
        public string PlatformUserId;
    }

    [Serializable]
    public class StatisticModel
    {
        public string Name;
        public int Value;
    }

    /// <summary>
    /// A player's profile. PlayerId and DisplayName are always filled; AvatarUrl and Statistics only when the
    /// request's constraints ask for them (the lists are empty, not null).
    /// </summary>
    [Serializable]
    public class PlayerProfileModel
    {
        public string PlayerId;
        public string DisplayName;
        public string AvatarUrl;
        public List<LinkedPlatformAccountModel> LinkedAccounts;
        public List<StatisticModel> Statistics;
    }

    [Serializable]
    public class PlayerProfileViewConstraints
    {
        public bool ShowAvatarUrl;
        public bool ShowStatistics;
    }

    [Serializable]
    public class GetPlayerProfileRequest : PlayFabRequestCommon
    {
        /// <summary>Whose profile; null means the logged-in player.</summary>
        public string PlayFabId;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    [Serializable]
    public class GetPlayerProfileResult : PlayFabResultCommon
    {
        public PlayerProfileModel PlayerProfile;
    }

    [Serializable]
    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon
    {
        public string DisplayName;
    }

    [Serializable]
    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon
    {
        public string DisplayName;
    }

    // ---- User data ----

    [Serializable]
    public class UserDataRecord
    {
        /// <summary>
        /// The real record also holds LastUpdated and Permission; here only the value is kept.
        /// </summary>
        public string Value;
    }

    [Serializable]
    public class GetUserDataRequest : PlayFabRequestCommon
    {
        /// <summary>Only these keys; null means every key.</summary>
        public List<string> Keys;
        /// <summary>Whose data; null means the logged-in player.</summary>
        public string PlayFabId;
    }

    [Serializable]
    public class GetUserDataResult : PlayFabResultCommon
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    [Serializable]
    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        /// <summary>Keys to set; a null value removes the key.</summary>
        public Dictionary<string, string> Data;
    }

    [Serializable]
    public class UpdateUserDataResult : PlayFabResultCommon
    {
    }

    // ---- Statistics ----

    [Serializable]
    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
    }

    [Serializable]
    public class UpdatePlayerStatisticsRequest : PlayFabRequestCommon
    {
        public List<StatisticUpdate> Statistics;
    }

    [Serializable]
    public class UpdatePlayerStatisticsResult : PlayFabResultCommon
    {
    }

    [Serializable]
    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
    }

    /// <summary>
    /// The real request can filter by StatisticNames; this one always gets all of the player's
    /// statistics.
    /// </summary>
    [Serializable]
    public class GetPlayerStatisticsRequest : PlayFabRequestCommon
    {
    }

    [Serializable]
    public class GetPlayerStatisticsResult : PlayFabResultCommon
    {
        public List<StatisticValue> Statistics;
    }

    // ---- Leaderboards ----

    [Serializable]
    public class PlayerLeaderboardEntry
    {
        /// <summary>Zero-based rank on the board that was asked for.</summary>
        public int Position;
        public string PlayFabId;
        public string DisplayName;
        public int StatValue;
        public PlayerProfileModel Profile;
    }

    [Serializable]
    public class GetLeaderboardRequest : PlayFabRequestCommon
    {
        /// <summary>
        /// The real request also has StartPosition; without it, every board here starts at rank
        /// zero.
        /// </summary>
        public string StatisticName;
        /// <summary>At most 100; null means 10.</summary>
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    [Serializable]
    public class GetLeaderboardResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
        public DateTime? NextReset;
        public int Version;
    }

    [Serializable]
    public class GetLeaderboardAroundPlayerRequest : PlayFabRequestCommon
    {
        /// <summary>
        /// The real request can name another player by PlayFabId; here the board is always centred
        /// on the caller.
        /// </summary>
        public string StatisticName;
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    [Serializable]
    public class GetLeaderboardAroundPlayerResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
        public DateTime? NextReset;
        public int Version;
    }

    [Serializable]
    public class GetFriendLeaderboardAroundPlayerRequest : PlayFabRequestCommon
    {
        public string StatisticName;
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    [Serializable]
    public class GetFriendLeaderboardAroundPlayerResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
        public DateTime? NextReset;
        public int Version;
    }

    // ---- Friends ----

    [Serializable]
    public class GetFriendsListRequest : PlayFabRequestCommon
    {
    }

    [Serializable]
    public class FriendInfo
    {
        public string FriendPlayFabId;
        public string TitleDisplayName;
        public PlayerProfileModel Profile;
    }

    [Serializable]
    public class GetFriendsListResult : PlayFabResultCommon
    {
        public List<FriendInfo> Friends;
    }

    // ---- Cloud script ----

    [Serializable]
    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
    }

    [Serializable]
    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public object FunctionResult;
    }

    // ---- Push notifications ----

    [Serializable]
    public class AndroidDevicePushNotificationRegistrationRequest : PlayFabRequestCommon
    {
        public string DeviceToken;
        public bool? SendPushNotificationConfirmation;
        public string ConfirmationMessage;
    }

    [Serializable]
    public class AndroidDevicePushNotificationRegistrationResult : PlayFabResultCommon
    {
    }
}
