// Stand-in for the PlayFab client SDK: the client calls the game makes, answered by the in-memory PlayFabServer
// through the callbacks on the next frame (errors, e.g. NotAuthenticated before a login, through errorCallback).
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        /// <summary>True once a login's answer has arrived (until PlayFabServer.Reset).</summary>
        public static bool IsClientLoggedIn()
        {
            return PlayFabServer.IsClientLoggedIn();
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // Only the device id and CreateAccount are read; AndroidDevice and OS are ignored
            // here, and so are extraHeaders in every call of this class.
            PlayFabServer.LoginWithDevice(LoginIdentityProvider.AndroidDevice, request == null ? null : request.AndroidDeviceId,
                request == null ? null : request.CreateAccount, request, resultCallback, errorCallback, customData);
        }

        public static void LoginWithIOSDeviceID(LoginWithIOSDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // DeviceModel and OS are ignored here.
            PlayFabServer.LoginWithDevice(LoginIdentityProvider.IOSDevice, request == null ? null : request.DeviceId,
                request == null ? null : request.CreateAccount, request, resultCallback, errorCallback, customData);
        }

        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(request, PlayFabServer.GetPlayerProfile, resultCallback, errorCallback, customData);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(request, PlayFabServer.UpdateUserTitleDisplayName, resultCallback, errorCallback, customData);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(request, PlayFabServer.UpdateUserData, resultCallback, errorCallback, customData);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(request, PlayFabServer.GetUserData, resultCallback, errorCallback, customData);
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(request, PlayFabServer.UpdatePlayerStatistics, resultCallback, errorCallback, customData);
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(request, PlayFabServer.GetPlayerStatistics, resultCallback, errorCallback, customData);
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(request, PlayFabServer.GetLeaderboard, resultCallback, errorCallback, customData);
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(request, PlayFabServer.GetLeaderboardAroundPlayer, resultCallback, errorCallback, customData);
        }

        public static void GetFriendLeaderboardAroundPlayer(GetFriendLeaderboardAroundPlayerRequest request, Action<GetFriendLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(request, PlayFabServer.GetFriendLeaderboardAroundPlayer, resultCallback, errorCallback, customData);
        }

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(request, PlayFabServer.GetFriendsList, resultCallback, errorCallback, customData);
        }

        /// <summary>No Cloud Script runs on the stand-in server: the answer is a CloudScriptNotFound error.</summary>
        public static void ExecuteCloudScript<TOut>(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // TOut is never used here; the real generic overload converts FunctionResult to TOut.
            PlayFabServer.Call(request, PlayFabServer.ExecuteCloudScript, resultCallback, errorCallback, customData);
        }

        public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request, Action<AndroidDevicePushNotificationRegistrationResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(request, PlayFabServer.AndroidDevicePushNotificationRegistration, resultCallback, errorCallback, customData);
        }
    }
}
