/*
 * User model gathering display fields, per-platform identities, string key-value data, achievement
 * progress and integer statistics. Data comes in through SetData, through deserialization (the
 * data array is rebuilt into userData) or through FromPlayFab, and each of these runs
 * PostProcessDataValue on the pairs. That step turns fb_id and google_id values into platform data
 * and parses an achievements JSON value into achievement progress. Before serialization userData
 * is copied out into the data array. The profile image URL is cached after the first platform
 * answers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;

using Beldera.Gameserver.Facebook;
using Beldera.Gameserver.GameService;
using Beldera.Gameserver.Model;


namespace Beldera.Gameserver.Model
{
  [Serializable]
  public class User : IAPIResult
  {
    public string id;

    protected   string _name = string.Empty;
    protected string _icon;

    public PlayerProfileModel originalPlayer;
    /// <summary>
    /// One entry per Platform: AddPlatformData overwrites an existing entry instead of throwing on
    /// a duplicate key.
    /// </summary>
    public readonly Dictionary<Platform, PlatformData> platformData               = new Dictionary<Platform, PlatformData>();
    public readonly Dictionary<string, string>         userData                   = new Dictionary<string, string>();
    /// <summary>
    /// Progress per achievement key; only values approximately equal to 1 count as achieved in
    /// GetAchievementCount and IsAchieved.
    /// </summary>
    public readonly Dictionary<string, float>          achievements               = new Dictionary<string, float>();
    public readonly Dictionary<string, int>            statistic                  = new Dictionary<string, int>();

    /// <summary>
    /// Array copy of userData that the serializer writes and reads; it is refilled by
    /// OnBeforeSerialize and read back by OnAfterDeserialize.
    /// </summary>
    [SerializeField] public Data[] data;

    [JsonProperty]
    [SerializeField] [AdvancedInspector.Inspect]
    public virtual string name
    {
      get { return _name;}
      set { _name = value; }
    }
    public virtual string icon
    {
      get { return _icon; }
      set { _icon = value; }
    }

    public virtual void AddPlatformData(PlatformData data)
    {
      if (platformData.ContainsKey(data.platform))
      {
        platformData[data.platform] = data;
        PridaVia.CLogger.LogFormat("#gameserver# User {0} (id: {2}) already containt platform data {1}.", name, data.platform, id);
      }
      else
      {
        platformData.Add(data.platform, data);
      }
    }

    public virtual void RemovePlatformData(PlatformData data)
    {
      platformData.Remove(data.platform);
    }

    /// <summary>
    /// Partial progress is not counted: for {a: 1, b: 0.5} the result is 1.
    /// </summary>
    public int GetAchievementCount()
    {
      if (achievements == null || achievements.Count == 0)
        return 0;
      var count = 0;
      foreach (var item in achievements)
        if (Mathf.Approximately(1, item.Value))
          count++;
      return count;
    }
    public bool IsAchieved(string key)
    {
      return achievements != null && achievements.ContainsKey(key) && Mathf.Approximately(1,achievements[key]);
    }

    /// <summary>
    /// A missing key and a stored null value both come back as an empty string.
    /// </summary>
    public virtual string GetUserData(string key)
    {
      if (userData != null && userData.ContainsKey(key))
      {
        var result = userData[key];
        return result ?? string.Empty;
      }
      return string.Empty;
    }

    /// <summary>
    /// Pairs are copied in dictionary enumeration order, and the array is sized exactly to
    /// userData.Count.
    /// </summary>
    [OnSerializing]
    public void OnBeforeSerialize(StreamingContext context)
    {
      data = new Data[userData.Count];
      var i = 0;
      foreach (var item in userData)
      {
        data[i++] = new Data(item.Key, item.Value);
      }
    }

    [OnDeserialized]
    public void OnAfterDeserialize(StreamingContext context)
    {
      // Clearing first drops entries not present in the stored data; a null data array leaves
      // userData empty.
      userData.Clear();
      if (data != null)
      {
        foreach (var item in data)
        {
          // Dictionary.Add throws if the stored array holds the same key twice.
          userData.Add(item.key, item.value);
          
          // Runs per pair, so stored fb_id, google_id and achievements values rebuild platform
          // data and progress after loading.
          PostProcessDataValue(item.key, ref item.value);
        }
      }
    }

    /// <summary>
    /// Keys are matched exactly and empty values are skipped; an achievements value that fails to
    /// parse as JSON leaves the existing progress unchanged, because the exception is swallowed.
    /// </summary>
    protected void PostProcessDataValue(string key, ref string value)
    {
      if (key == "fb_id" && value != string.Empty)
      {
        PridaVia.CLogger.LogFormat("#gameserver# adding facebook data");
          var fbPlatformData = new FacebookData() {id = value};
        AddPlatformData(fbPlatformData);
      }
      if (key == "google_id" && value != string.Empty)
      {
        PridaVia.CLogger.LogFormat("#gameserver# adding google data");
        
          var googleData = new AndroidData() {id = value};
        AddPlatformData(googleData);
      }
      if (key == "achievements" && value != string.Empty)
      {
        try
        {
          var ach = JsonConvert.DeserializeObject<Dictionary<string, float>>(value);
          LoadAchievementsFromDictionary(ach);
        }
        catch (Exception)
        {
          
        }
        
      }
    }

    /// <summary>
    /// Takes in saved progress, keeping the higher value of each achievement.
    /// </summary>
    public void LoadAchievementsFromDictionary(Dictionary<string, float> data)
    {
      // Example: stored {a: 0.5} and incoming {a: 0.3, b: 1} give a = 0.5 and b = 1, so progress
      // never goes down.
      foreach (var item in data)
      {
        if (!achievements.ContainsKey(item.Key) || achievements[item.Key] < item.Value)
          achievements[item.Key] = item.Value;
      }
    }

    public void SetScore(string key, int value)
    {
      // Upper-casing makes "score" and "SCORE" share one entry.
      statistic[key.ToUpper()] = value;
    }

    public virtual void SetData(string key, string value)
    {
      userData[key] = value;
      // Post-processing after storing lets a platform id or achievements JSON take effect right
      // away.
      PostProcessDataValue(key, ref value);
    }

    public string GetData(string key)
    {
      return GetUserData(key);
    }

    /// <summary>
    /// Unlike SetData and deserialization, this skips PostProcessDataValue, so fb_id, google_id or
    /// achievements values loaded here create no platform data or progress.
    /// </summary>
    public void LoadUserDataFromDictionary(Dictionary<string, string> data)
    {
      userData.Clear();
      foreach (var item in data)
      {
        userData.Add(item.Key, item.Value);
      }
    }

    public static string ValidateUsername(string username, string id)
    {
      // Fallback order: the given name, then a nickname derived from the id, then the fixed "Mr.
      // Incognito" when both are null or empty.
      return !string.IsNullOrEmpty(username) ? username :
        (!string.IsNullOrEmpty(id) ? Singleton<NicknameGenerator>.Instance.GetName(id) :
        "Mr. Incognito");
    }

    public int GetStatistic(string key)
    {
      key = key.ToUpper();
      // Reading an unknown key inserts it with 0, so this getter changes the dictionary.
      if (!statistic.ContainsKey(key))
      {
        statistic.Add(key, 0);
      }        
      return statistic[key];
    }
    /// <summary>
    /// Merges into the existing statistics; keys absent from data keep their values.
    /// </summary>
    public void SetStatistic(Dictionary<string, int> data)
    {
      foreach (var item in data)
      {
        var lkey = item.Key.ToUpper();
        if (statistic.ContainsKey(lkey))
        {
          statistic[lkey] = item.Value;
        }
        else
        {
          statistic.Add(lkey, item.Value);
        }
      }
    }

    public void LoadProfileImage(Action<string> afterLoad)
    {
      var imageLoaded = false;
      // A cached URL is returned at once, with no platform queried.
      if (!string.IsNullOrEmpty(imageUrlCache))
      {
        afterLoad(imageUrlCache);
        return;
      }
      void OnImageUrlLoaded(string platformImage)
      {
        // Every registered platform is asked, but only the first answer is used and cached; if
        // none answers, afterLoad is never called.
        if (imageLoaded)
          return;
        imageLoaded = true;
        imageUrlCache = platformImage;
        afterLoad(platformImage);
      }
      foreach (var platform in GameserverManager.platform)
      {
        GameserverManager.platform[platform.Key].GetProfileImageUrl(this, OnImageUrlLoaded);
      }
    }
    private string imageUrlCache;
    /// <summary>
    /// Builds a User from a PlayFab profile: display name and avatar, then linked accounts,
    /// statistics and custom user data, in that order.
    /// </summary>
    public static User FromPlayFab(PlayerProfileModel result, Dictionary<string, UserDataRecord> userData = null)
    {
      var user = new User
      {
        name = result.DisplayName,
        icon = result.AvatarUrl,
        originalPlayer = result
      };

      var settings = SingletonScriptable<GameserverSettings>.Instance;

      if (result.LinkedAccounts != null)
      {
        foreach (var linkedPlatform in result.LinkedAccounts)
        {
          PridaVia.CLogger.LogFormat("#gameserver# deserialising platform {0} with id {1}", linkedPlatform.Platform, linkedPlatform.PlatformUserId);
          // Only Google Play and Facebook links are kept; each becomes a google_id or fb_id entry
          // plus matching platform data.
          if (linkedPlatform.Platform == PlayFab.ClientModels.LoginIdentityProvider.GooglePlay && linkedPlatform.Platform!= null)
          {
            user.userData.Add("google_id", linkedPlatform.PlatformUserId);
            user.PostProcessDataValue("google_id", ref linkedPlatform.PlatformUserId);
          }
          else if (linkedPlatform.Platform == PlayFab.ClientModels.LoginIdentityProvider.Facebook && linkedPlatform.Platform != null)
          {
            user.userData.Add("fb_id", linkedPlatform.PlatformUserId);
            user.PostProcessDataValue("fb_id", ref linkedPlatform.PlatformUserId);
          }
        }
      }

      if (result.Statistics != null)
        foreach (var item in result.Statistics)
        {
          PridaVia.CLogger.LogFormat("#gameserver# deserialising {0}", item.Name);
          // Only statistics whose name parses as an integer are kept, stored under the settings'
          // leaderboard key for that index; "2" maps to GetLeaderboardKey(2) and "coins" is
          // skipped.
          if (int.TryParse(item.Name, out var index))
          {
            PridaVia.CLogger.LogFormat("#gameserver# added {0}", SingletonScriptable<GameserverSettings>.Instance.GetLeaderboardKey(index));
            user.statistic.Add(SingletonScriptable<GameserverSettings>.Instance.GetLeaderboardKey(index), item.Value);
          }
        }

      if (userData != null)
        foreach (var item in userData)
        {
          var value = item.Value.Value;
          // Keys already filled from linked accounts keep those values, and empty keys are
          // skipped.
          if (!string.IsNullOrEmpty(item.Key) && !user.userData.ContainsKey(item.Key))
            user.userData.Add(item.Key, value);
          // Post-processing runs even for entries that were not added, so an achievements value
          // here still updates progress.
          user.PostProcessDataValue(item.Key, ref value);
        }

      return user;
    }
  }

  /// <summary>
  /// Key-value pair form of one userData entry, used by the serialized data array.
  /// </summary>
  [Serializable]
  public class Data : IAPIResult
  {

    public string key;
    public string value;

    public Data()
    {
    }

    public Data(string key, string value)
    {
      this.key = key;
      this.value = value;
    }
  }

  [Serializable]
  public class AchievementProgress
  {

    public string key;
    public float value;

    public AchievementProgress()
    {
    }

    public AchievementProgress(string key, float value)
    {
      this.key = key;
      this.value = value;
    }
  }

  [Serializable]
  public class AchievementsContainer
  {

    public AchievementProgress[] data;

    public AchievementsContainer()
    {
    }

    /// <summary>
    /// The array is sized to the dictionary count and filled in enumeration order.
    /// </summary>
    public static AchievementsContainer FromDictionary(Dictionary<string, float> data)
    {
      var result = new AchievementsContainer {data = new AchievementProgress[data.Count]};
      var i      = 0;
      foreach (var item in data)
      {
        result.data[i++] = new AchievementProgress(item.Key, item.Value);
      }

      return result;
    }
  }
}
