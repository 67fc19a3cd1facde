using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Beldera.Gameserver.Model;
using PlayFab.SharedModels;
using Newtonsoft.Json;

namespace Beldera.Gameserver
{
  public partial class API
  {
    private static int failCode;

    public static void CallApi<T, V>(Action<T, Action<V>, Action<PlayFabError>, object, Dictionary<string, string>> apiCall, T reuqest, Action<V> success, Action<PlayFabError> error, object customData = null, Dictionary<string, string> extraHeaders = null, bool cacheResult = false)
    where V : PlayFabResultCommon
    {
      apiCall(reuqest, (response) =>
      {
        HandleCallback(success, response);
      }, (message) =>
        {
          HandleError(message, error);
        }, customData, extraHeaders);

      return;
    }

    public static void GetLeaderboard(string key, bool global, Action<GetLeaderboardResult> success, Action<PlayFabError> error = null, int maxCount = 30){
      if(global){
        GetLeaderboardRequest gLBRequest = new GetLeaderboardRequest();
        gLBRequest.StatisticName = key;
        gLBRequest.MaxResultsCount = maxCount;

        API.CallApi<GetLeaderboardRequest, GetLeaderboardResult>(PlayFabClientAPI.GetLeaderboard, gLBRequest, 
        (result) => HandleCallback(success, result), 
        (message) => HandleCallback(error,message), null, null, true);
      }else{
        GetLeaderboardAroundPlayerRequest requestLocal = new GetLeaderboardAroundPlayerRequest();
        requestLocal.StatisticName = key;
        requestLocal.MaxResultsCount = maxCount;
        API.CallApi<GetLeaderboardAroundPlayerRequest, GetLeaderboardAroundPlayerResult>(
          PlayFabClientAPI.GetLeaderboardAroundPlayer, 
          requestLocal,
          (result) =>{
            PridaVia.CLogger.LogFormat("#gameserver# LocalLeaderboard loaded");
            HandleCallback(success, LeaderboardConverter(result));
          }, 
          (message) => HandleCallback(error,message), 
          null, 
          null,
          true
          );
      }
    }

    public static void GetLeaderboardAroundPlayer(string key, bool global, Action<GetLeaderboardResult> success, Action<PlayFabError> error = null, int maxCount = 30){
      if(global){
        GetLeaderboardAroundPlayerRequest gLBRequest = new GetLeaderboardAroundPlayerRequest();
        gLBRequest.StatisticName = key;
        gLBRequest.MaxResultsCount = maxCount;
        API.CallApi<GetLeaderboardAroundPlayerRequest, GetLeaderboardAroundPlayerResult>(PlayFabClientAPI.GetLeaderboardAroundPlayer, gLBRequest, (result) => HandleCallback(success, LeaderboardConverter(result)), (message) => HandleCallback(error,message), null, null, true);
      }else{
        GetFriendLeaderboardAroundPlayerRequest friendLBRequest = new GetFriendLeaderboardAroundPlayerRequest();
        friendLBRequest.StatisticName = key;
        friendLBRequest.MaxResultsCount = maxCount;

        API.CallApi<GetFriendLeaderboardAroundPlayerRequest, GetFriendLeaderboardAroundPlayerResult>(PlayFabClientAPI.GetFriendLeaderboardAroundPlayer, friendLBRequest,
          (result) => HandleCallback(success, LeaderboardConverter(result)),
          (message) => HandleCallback(error,message), null, null, true);
      }
    }

    private static GetLeaderboardResult LeaderboardConverter(GetLeaderboardAroundPlayerResult result){
      return new GetLeaderboardResult(){
        Leaderboard = result.Leaderboard,
        CustomData = result.CustomData,
        NextReset = result.NextReset,
        Request = result.Request,
        Version = result.Version,
      };
    }

    private static GetLeaderboardResult LeaderboardConverter(GetFriendLeaderboardAroundPlayerResult result){
      return new GetLeaderboardResult(){
        Leaderboard = result.Leaderboard,
        CustomData = result.CustomData,
        NextReset = result.NextReset,
        Request = result.Request,
        Version = result.Version,
      };
    }

    public static void AddScore(string leaderboardKey, int value, Action success = null, Action<PlayFabError> error = null){
      Dictionary<string, int> values = new Dictionary<string, int>();
      values.Add(leaderboardKey, value);
      AddScore(values, success, error);
    }

    public static void AddScore(Dictionary<string, int> values, Action success = null, Action<PlayFabError> error = null){
      var request = new UpdatePlayerStatisticsRequest();
      var statistics = new List<StatisticUpdate>();

      foreach(var k in values){
        statistics.Add(new StatisticUpdate
        {
          StatisticName = k.Key,
          Value = k.Value
        });
      }

      request.Statistics = statistics;

      API.CallApi<UpdatePlayerStatisticsRequest, UpdatePlayerStatisticsResult>(PlayFabClientAPI.UpdatePlayerStatistics, request, 
                          (response) => {GameserverManager.CacheInvalidation.Add("LoadLocalUser"); HandleCallback(success); },
                          (message) => HandleError(message,error));
    }

    public static void GetFriends(Action<GetFriendsListResult> success, Action<PlayFabError> error = null){
      API.CallApi<GetFriendsListRequest,GetFriendsListResult>(PlayFabClientAPI.GetFriendsList, new GetFriendsListRequest(), (result) => HandleCallback(success, result), (message) => HandleError(message,error), null, null, true);
    }

    public static void AddFriends(string[] friendIds, Action<NewFriends> success, Action<NewFriends> error = null){
      var form = new WWWForm();
      form.AddField("friends", string.Join("|",friendIds));

      GameserverManager.Request(("/add-friends"), success, error, form);
    }

    public static void SetData(string key, string value, System.Action success = null, Action<PlayFabError> error = null){
      Dictionary<string, string> data = new Dictionary<string, string>();
      data.Add(key, value);
      SetData(data, success, error);
    }

    public static void SetData(Dictionary<string, string> data, System.Action success = null, Action<PlayFabError> error = null){
      UpdateUserDataRequest request = new UpdateUserDataRequest();

      Dictionary<string, string> filteredData = ValidateData(data);
      request.Data = filteredData;

      API.CallApi<UpdateUserDataRequest, UpdateUserDataResult>(PlayFabClientAPI.UpdateUserData, request, 
      (response) => { 
        foreach(KeyValuePair<string, string> d in filteredData){
          GameserverManager.LocalUser.SetData(d.Key,d.Value);
        }
        HandleCallback(success); 
      }, 
      (message) => HandleError(message,error));
    }

    public static void UpdateName(string name, Action success = null, Action<PlayFabError> error = null){
      UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest();
      request.DisplayName = name;
      API.CallApi<UpdateUserTitleDisplayNameRequest, UpdateUserTitleDisplayNameResult>(PlayFabClientAPI.UpdateUserTitleDisplayName, request, 
        (response) => { 
          GameserverManager.LocalUser.name = response.DisplayName; 
          HandleCallback(success); 
        }, 
        (message) => HandleError(message,error));
    }

    public static void UpdateNameIfEmpty(string name, Action success = null, Action<PlayFabError> error = null){
      if(string.IsNullOrEmpty(GameserverManager.LocalUser.name) || GameserverManager.LocalUser.name == "unset" || GameserverManager.LocalUser.name == "no name"){
        UpdateName(name, success, error);
      }
    }

    public static void UpdateIcon(string icon, Action success = null, Action<PlayFabError> error = null){
      if(!GameserverManager.IsAuthenticated){
        return;
      }

      PlayFab.ClientModels.PlayerProfileViewConstraints constraints = new PlayFab.ClientModels.PlayerProfileViewConstraints();
      constraints.ShowAvatarUrl = true;

      PlayFab.ClientModels.GetPlayerProfileRequest profileRequest = new PlayFab.ClientModels.GetPlayerProfileRequest();
      profileRequest.PlayFabId = GameserverManager.LocalUser.id;
      profileRequest.ProfileConstraints = constraints;

      PlayFabClientAPI.GetPlayerProfile(profileRequest, (result) => {
        if(result.PlayerProfile != null){
          SetData("avatarUrl", icon, () => {
            GameserverManager.CacheInvalidation.Add("LoadLocalUser");
            HandleCallback(success);
          }, error);
        }
      }, (profileError) => {
        HandleError(profileError, null);
      }, null,null);
    }

    public static void CustomEvent(string name, Dictionary<string, object> data){
      if(!GameserverManager.IsAuthenticated){
        return;
      }

      #pragma warning disable
      
      Debug.LogError("CustomPlayerEvents have been removed from photon!");
    }

    [System.Serializable]
    public class NotifyResult{
      public bool friendNotificationEnd;
    }

    public static void UpdateId(string type, string id, Action<Response> success = null, Action<Response> error = null){
      Debug.LogWarning("Update id is deprecated, use Link account playfab api instead!");
    }

    public static void RegisterDeviceForNotifications(string notificationCode, Action<Response> success = null, Action<Response> error = null){
    }

    public static void GetData(string key, Action<GetUserDataResult> success, string userId = null, Action<PlayFabError> error = null){
      GetUserDataRequest request = new GetUserDataRequest();
      var keys = new List<string>();

      keys.Add(key);
      request.Keys = keys;
      
      
      if(!string.IsNullOrEmpty(userId) && GameserverManager.LocalUser.id != userId){
        request.PlayFabId = userId;
      }
      #pragma warning disable
      API.CallApi<GetUserDataRequest, GetUserDataResult>(PlayFab.PlayFabClientAPI.GetUserData, request, 
                  (result) => HandleCallback(success, result),
                  (PlayFabError message) => HandleError(message,error),
                  null,
                  null,
                  string.IsNullOrEmpty(userId));
    }

    public static void GetData(List<string> keys, Action<GetUserDataResult> success, string userId = null, Action<PlayFabError> error = null){
      GetUserDataRequest request = new GetUserDataRequest();

      request.Keys = keys;

      if(!string.IsNullOrEmpty(userId) && GameserverManager.LocalUser.id != userId){
        request.PlayFabId = userId;
      }
      #pragma warning disable
      API.CallApi<GetUserDataRequest, GetUserDataResult>(PlayFab.PlayFabClientAPI.GetUserData, request, 
                  (result) => HandleCallback(success, result),
                  (message) => HandleError(message,error),
                  null,
                  null,
                  string.IsNullOrEmpty(userId));
    }

    public static void GetUserInfo(string userId, Action<User> success, Action<PlayFabError> error = null){
      #pragma warning disable
      if(GameserverManager.IsAuthenticated){
        var constraints = new PlayerProfileViewConstraints();
        constraints.ShowAvatarUrl = true;

        PlayFab.ClientModels.GetPlayerProfileRequest profileRequest = new PlayFab.ClientModels.GetPlayerProfileRequest();
        profileRequest.PlayFabId = userId;
        profileRequest.ProfileConstraints = constraints;

        PlayFabClientAPI.GetPlayerProfile(profileRequest, (result) => {
          var user = result.PlayerProfile;
          success(new User(){
            name = user.DisplayName,
            icon = user.AvatarUrl,
            id = user.PlayerId
            });
        }, (profileError) => {
          HandleError(profileError,error);
        }, null);
      }
#pragma warning restore
    }

    public static void LoadLocalUser(System.Action success = null, System.Action error = null){
      if(GameserverManager.IsAuthenticated){
        GameserverManager.Instance.Wait(new string[] { "LoadLocalUser", "LoadLeaderboard", "LinkUserData" }, success);

        var constraints = new PlayerProfileViewConstraints();

        constraints.ShowAvatarUrl = true;
        constraints.ShowStatistics = true;

        GameserverManager.Instance.Wait("LinkUserData");
        GameserverManager.CacheInvalidation.Remove("LoadLocalUser");
        
        PlayFabClientAPI.GetPlayerProfile(new PlayFab.ClientModels.GetPlayerProfileRequest(){
          PlayFabId = PlayerDataCache.PlayerData.PlayFabId,
          ProfileConstraints = constraints
        }, (result) => {
          var profile = result.PlayerProfile;

          var newUser = new Beldera.Gameserver.Model.User();
          newUser.name = profile.DisplayName;
          newUser.id = profile.PlayerId;
          newUser.icon = profile.AvatarUrl;

          var statistics = profile.Statistics;
          foreach(var s in statistics ?? new List<StatisticModel>()){
            newUser.SetScore(s.Name, s.Value < int.MaxValue ? (int)s.Value : int.MaxValue);
          }
          
          PlayFabClientAPI.GetUserData(new PlayFab.ClientModels.GetUserDataRequest(){PlayFabId = PlayerDataCache.PlayerData.PlayFabId},
            (response) => {
              var datastore = response.Data;

              foreach(var d in datastore){
                newUser.SetData(d.Key, d.Value.Value);
              }
              
              PlayFabClientAPI.GetPlayerStatistics(new PlayFab.ClientModels.GetPlayerStatisticsRequest(), 
              (statisticsResult) => {
                foreach(var scoreStat in SingletonScriptable<GameserverSettings>.Instance.leaderboardNameToId){
                  var stat = statisticsResult.Statistics.Find(s => s.StatisticName == scoreStat);
                  newUser.SetScore(scoreStat, stat != null ? stat.Value : 0);
                }
                GameserverManager.LocalUser.LoadUserFromServer(newUser);
                GameserverManager.Instance.Ready("LoadLeaderboard");
                GameserverManager.Instance.Ready("LoadLocalUser");

                var email = newUser.GetData("userEmail");
                if(!string.IsNullOrEmpty(email) || email == "unset"){
                  GameserverManager.Instance.Ready("LinkUserData");
                }
              }, 
              (message) => HandleError(message, (e) => HandleCallback(error)));

              #if UNITY_WEBGL && !UNITY_EDITOR
              FacebookManager.Instance.requestFacebookData((Facebook.Unity.AccessToken accessToken) => {
                  FacebookManager.Instance.requestPublicProfile((pubData) => {
                    try{
                      var idLink = PlayerPrefs.GetString("IDLink");
                      PlayerPrefs.SetString("IDLink",string.Empty);
                      if(pubData.fileds.ContainsKey("email")){
                        newUser.SetData("userEmail", pubData.fileds["email"]);
                        if(accessToken != null){
                          var current = Confirmator.ConfirmationManager.instance;
                          
                          if(current && current.isActive){
                            current.cancelHitted();
                          }

                          LinkableAPI.EmailFacebookLink(pubData.fileds["email"], idLink, accessToken.TokenString, (r) => {
                            Debug.LogFormat("Register {0}/ {1}", r.Accepted, r.Message);

                            if(r.Accepted){
                              API.UpdateImage(pubData.userImagePath);
                              GameserverManager.Instance.Ready("LinkUserData");
                            }else{
                              if(current)
                                current.Confirm(new Confirmator.Confirmation(){
                                  header = "#link_error_header",
                                  text =  r.Message,
                                  confirmText = "#btn_ok",
                                  cancelText = "",
                                  cancelCallback = ()=>{FacebookManager.Instance.Logout();},
                                  successCallback = () => {FacebookManager.Instance.Logout();}
                                  });
                              else
                              PridaVia.CLogger.LogFormat("Registration error {0}", r.Message);
                            }
                            }, (e) => {
                              Debug.LogError(JsonUtility.ToJson(e));
                              API.SetData("userLoginType", "facebook"); 
                              GameserverManager.Instance.Ready("LinkUserData");
                            });
                        }
                      }else{
                        API.SetData("userLoginType", "facebook"); 
                        GameserverManager.Instance.Ready("LinkUserData");
                      }
                    }catch(Exception){
                      GameserverManager.Instance.Ready("LinkUserData");
                    }

                    }, (e)=>{ GameserverManager.Instance.Ready("LinkUserData");});
              }, (fbError)=>{ GameserverManager.Instance.Ready("LinkUserData");});
              #else
              GameserverManager.Instance.Ready("LinkUserData");
              #endif
              }, (message) => {HandleError(message, (e) => HandleCallback(error));});
        }, (message) => {HandleError(message, (e) => HandleCallback(error));GameserverManager.Instance.Ready("LinkUserData");});
      }
    }

    [System.Serializable]
    public class PromoCodeResult : IAPIResult{
      public bool status;
      public string message;
    }

    public static void PromoCode(string code, Action<string>success, Action<string>error){
      var form = new WWWForm();
      form.AddField("code", code);
      GameserverManager.Request<PromoCodeResult>("/code", result => success(result.message), result => error(result.error), form);
    }

    public static void NotifyFriendsAboutNewUser(){
      if(PlayerPrefs.GetInt("friendsNotified", 0) == 2){
        return;
      }

      if(GameserverManager.IsAuthenticated && Connection.Instance.status == Status.Connected){
        PlayFabClientAPI.ExecuteCloudScript<NotifyResult>(new ExecuteCloudScriptRequest(){
          FunctionName = "notifyFriends",
          }, (result) => {
              if((result.FunctionResult as NotifyResult).friendNotificationEnd){
                PlayerPrefs.SetInt("friendsNotified", 2);
              }
            }, 

            (message) => HandleError(message,null));
      }
    }

    public static void SendNotification(string recipient, string message, string subject = null){
      if(Connection.Instance.status == Status.Connected){
        PlayFabClientAPI.ExecuteCloudScript<NotifyResult>(new ExecuteCloudScriptRequest(){
          FunctionName = "sendNotification",
          FunctionParameter = new {
            recipient = recipient,
            message = message,
            subject = subject
          },
          }, (result) => {
              PridaVia.CLogger.LogFormat("#gameserver# Notification sent");
            }, 

            (msg) => HandleError(msg,null));
      }
    }

    private static void HandleCallback<T>(Action<T> action, T param){
      if(action != null){
        action(param);
      }
    }

    private static void HandleCallback(Action action){
      if(action != null){
        action();
      }
    }

    private static void HandleError(PlayFabError error, Action<PlayFabError> callback){
      if(PridaVia.CLogger.Instance.debugModeLog()){
        PridaVia.CLogger.LogFormat("#gamesever# Error: (code = {2}) {0} \n Details: {1}", error.ErrorMessage, UnityEngine.JsonUtility.ToJson(error.ErrorDetails), (int)error.Error);
      }

      if(callback != null){
        callback(error);
      }
    }
  }
}
