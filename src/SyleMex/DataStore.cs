/*
 * Keeps typed values in PlayerPrefs through PlayerPrefsElite behind a lazily created singleton,
 * and verifies them on each read. Every setter writes and then calls Updated with its key. Updated
 * saves at most once per half second of real time, deferring one call when throttled, then runs
 * the listeners whose key filter matches a key written since the last dispatch. A value that fails
 * verification for an existing key is reported and replaced by a default. Float reads through enum
 * keys are cached in memory.
 */
using System;
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

namespace SyleMex
{
  /// <summary>
  /// Pairs a listener with the keys it reacts to. Its Equals takes a bare Action, so List.Remove
  /// still matches UpdateAction objects by reference.
  /// </summary>
  public class UpdateAction: IEquatable<Action> {
    public Action action;
    public string[] onlyIf;

    public bool Equals(Action other) {
      if (other == null) {
        return false;
      }

      return other.Equals(this.action);
    }
  }

  public class DataStore : ScriptableObject
  {
    public bool gameMode;
    public enum Operation { Set, Add, Substract }
    public static float syncRate = 10;

    /// <summary>
    /// Keys first met absent by ControlKey, persisted as a string array under storedKeys.
    /// </summary>
    private static readonly ArrayList storedKeys = new ArrayList();
    /// <summary>
    /// Created lazily by Init, so static registration works before any instance exists.
    /// </summary>
    private static List<UpdateAction> _dataUpdated;
    private static bool _initialized = false;
    /// <summary>
    /// Set once any instance is destroyed. From then on RemoveListenerUpdated does nothing.
    /// </summary>
    public static bool applicationIsQuitting = false;
    private static DataStore _instance;

    /// <summary>
    /// Whole seconds since the fixed reference time built in Updated, also written to the lastSave
    /// pref.
    /// </summary>
    private int lastSave;
    /// <summary>
    /// Real time of the last completed save, which drives the half-second throttle.
    /// </summary>
    private float lastSaveTime;
    /// <summary>
    /// Save time seen when the deferred call was scheduled. If a save happens before that call
    /// runs, the call is dropped.
    /// </summary>
    private float delayledUpdateTime;
    /// <summary>
    /// True while a deferred Updated call is pending, so only one is scheduled at a time.
    /// </summary>
    private bool uncalledUpdate;
    private float lastUpdatedCall;
    private float minUpdatedPause = 0.5f;

    private Dictionary<StoredFloat, float> floatCache = new Dictionary<StoredFloat, float>();
    private Dictionary<StoredInt, int> intCache = new Dictionary<StoredInt, int>();
    private Dictionary<StoredString, string> stringCache = new Dictionary<StoredString, string>();

    /// <summary>
    /// Keys written since the last dispatch. Filtered listeners run only when one of their keys is
    /// present here.
    /// </summary>
    readonly HashSet<string> updatedKeys = new HashSet<string>();

    private enum Type { Int, Float, String, FloatArray, StringArray, IntArray };

    private List<UpdateAction> actionToDelete = new List<UpdateAction>();

    private static void Init()
    {
      if (!_initialized)
      {

        _dataUpdated = new List<UpdateAction>();
        _initialized = true;
      }
    }

    /// <summary>
    /// Deletes every PlayerPrefs key, not only this store's, and then notifies without a key. In
    /// gameMode that notification is skipped.
    /// </summary>
    public static void DeleteAll()
    {
      PlayerPrefs.DeleteAll();
      Instance.floatCache.Clear();
      Instance.intCache.Clear();
      Instance.stringCache.Clear();
      Instance.Updated();
    }

    void ReloadStoredKeys()
    {
      storedKeys.Clear();
      storedKeys.AddRange(PlayerPrefsElite.GetStringArray("storedKeys"));
    }

    public static DataStore Instance
    {
      get
      {
        if (_instance == null)
        {
          // here, we ensure that both the static and non-static fields / methods 
          // can be used in the singleton object.
          _instance = DataStore.CreateInstance<DataStore>();
        }

        return _instance;
      }
    }

    /// <summary>
    /// The returned wrapper must be kept to unregister, since removal compares wrappers by
    /// reference.
    /// </summary>
    public static UpdateAction AddListenerUpdated(Action item, params string[] keys)
    {
      Init();

      PridaVia.CLogger.LogFormat("#DataStore# registering callback {0} for keys {1}", item.Method.Name, keys);

      UpdateAction action;
      action = new UpdateAction() { action = item, onlyIf = keys };

      if (_dataUpdated != null)
        _dataUpdated.Add(action);

      return action;
    }

    /// <summary>
    /// Adding the same wrapper twice makes it run twice per dispatch.
    /// </summary>
    public static void AddListenerUpdated(UpdateAction item)
    {
      Init();

      if (_dataUpdated != null)
        _dataUpdated.Add(item);
    }

    public static void RemoveListenerUpdated(UpdateAction item)
    {
      if (!applicationIsQuitting)
      {
        Init();
        if (item != null)
          _dataUpdated.Remove(item);
      }
    }

    void OnDestroy()
    {
      applicationIsQuitting = true;
    }

    public void Updated()
    {
      Updated(null);
    }

    public void Updated(string key, bool force = false)
    {
      // In gameMode only forced calls save or notify, and the key is not recorded.
      if (gameMode && !force)
      {
        return;
      }

      if (!string.IsNullOrEmpty(key))
      {
        updatedKeys.Add(key);
      }

      // A non-forced call within half a second of the last save passes Updated to
      // Invoker.InvokeDelayed and returns. For a save at 10.0 s and a call at 10.2 s, the later
      // call finds 10.5 below the clock and proceeds.
      if (lastSaveTime + minUpdatedPause > Time.realtimeSinceStartup && !force)
      {
        delayledUpdateTime = lastSaveTime;
        if (!uncalledUpdate)
        {
          uncalledUpdate = true;
          Invoker.InvokeDelayed(Updated, minUpdatedPause, TimeType.RealTime);
        }

        return;
      }
      else
      {
        // A mismatch means another save happened after scheduling, so this deferred call neither
        // saves nor notifies.
        if (uncalledUpdate && !Mathf.Approximately(lastSaveTime, delayledUpdateTime) && !force)
        {
          uncalledUpdate = false;
          return;
        }
      }

      uncalledUpdate = false;

      DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
      lastSave = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
      lastSaveTime = Time.realtimeSinceStartup;

      PlayerPrefsElite.SetInt("lastSave", lastSave);

      // Flushes every pending pref write, so writes from several setters share one save.
      PlayerPrefs.Save();

      UpdatedCallbacksClient();
    }

    void UpdatedCallbacksClient()
    {
      UpdatedCallbacks();
    }

    void UpdatedCallbacks()
    {
      // Dispatch has its own half-second limit on unscaled time. A save inside it notifies nobody
      // and leaves its keys pending. Outside play mode the limit is skipped.
      if (lastUpdatedCall + 0.5f < Time.unscaledTime || !Application.isPlaying)
      {
        Init();

        bool something = false;

        // A copy is walked, so a listener may add or remove listeners.
        foreach (var action in _dataUpdated.ToArray())
        {
          // A throwing listener is logged and unregistered after the loop, and the remaining
          // listeners still run.
          try
          {
            // Unfiltered listeners run on every dispatch. Filtered ones run once if any of their
            // keys was written.
            if (action.onlyIf == null || action.onlyIf.Length == 0)
            {
              action.action();
            }
            else
            {
              for (int i = 0; i < action.onlyIf.Length; i++)
              {
                if (updatedKeys.Contains(action.onlyIf[i]))
                {
                  action.action();
                  break;
                }
              }
            }
          }
          catch (Exception e)
          {
            Debug.LogError(e);
            this.actionToDelete.Add(action);
            something = true;
          }
        }

        if (something)
        {
          foreach (UpdateAction action in actionToDelete)
          {
            _dataUpdated.Remove(action);
          }
        }
        actionToDelete.Clear();

        lastUpdatedCall = Time.unscaledTime;
        // Keys are consumed only by a dispatch that actually ran.
        updatedKeys.Clear();
      }
    }

    void HackDetected(string key)
    {
      Debug.LogErrorFormat("Prefs hack has been detected ({0})", key);
    }

    /// <summary>
    /// For an absent key, records it and returns false. A first read of a missing key then counts
    /// as valid and yields the PlayerPrefs default instead of a report.
    /// </summary>
    bool ControlKey(string key, Type type)
    {
      if (!PlayerPrefs.HasKey(key))
      {
        storedKeys.Add(key);
        PlayerPrefsElite.SetStringArray("storedKeys", (string[])storedKeys.ToArray(typeof(string)));
        return false;
      }

      return true;
    }

    public void SetInt(StoredInt key, int val) { SetInt(key.ToString(), val); }
    public void SetInt(string key, int val)
    {
      PlayerPrefsElite.SetInt(key, val);
      
        Updated(key);
    }
    public int GetInt(StoredInt key) { return GetInt(key.ToString()); }
    public int GetInt(string key)
    {
      // ControlKey runs only when verification fails, because of short-circuit evaluation.
      if (PlayerPrefsElite.VerifyInt(key) || !ControlKey(key, Type.Int))
      {
        return PlayerPrefs.GetInt(key);
      }

      HackDetected(key);
      // Resets the stored value to 0. Unlike the float reads, no Updated call follows.
      PlayerPrefsElite.SetInt(key, 0);
      return 0;
    }

    public void IncrementInt(StoredInt key)
    {
      // Plain int arithmetic is unchecked by default, so int.MaxValue plus 1 becomes int.MinValue.
      var targetValue = GetInt(key) + 1;

      SetInt(key, targetValue);
    }

    public void AddToInt(StoredInt key, int value)
    {
      var targetValue = GetInt(key) + value;
      SetInt(key, targetValue);
    }

    public void SubstractToInt(StoredInt key, int value)
    {
      var targetValue = GetInt(key) - value;
      SetInt(key, targetValue);
    }

    public void SetFloat(StoredFloat key, float val)
    {
      // The cache is updated first so enum-key reads see the value at once. Writes through the
      // string overload skip this cache.
      if (floatCache.ContainsKey(key))
      {
        floatCache[key] = val;
      }
      else
      {
        floatCache.Add(key, val);
      } 
      SetFloat(key.ToString(), val);
    }

    public void SetFloat(string key, float val)
    {
      PlayerPrefsElite.SetFloat(key, val);
        Updated(key);
    }

    public void AddToFloat(StoredFloat key, float value)
    {
      // Uses the cached value when one exists, without re-verifying.
      var targetValue = GetFloat(key, false) + value;
      SetFloat(key, targetValue);
    }

    public void SubstractToFloat(StoredFloat key, float value)
    {
      var targetValue = GetFloat(key, false) - value;
      SetFloat(key, targetValue);
    }

    /// <summary>
    /// forceSecured skips the cache, and a verified read refreshes it.
    /// </summary>
    public float GetFloat(StoredFloat key, bool forceSecured = false)
    {
      if (!forceSecured && floatCache.ContainsKey(key))
      {
        return floatCache[key];
      }

      if (PlayerPrefsElite.VerifyFloat(key.ToString()) || !ControlKey(key.ToString(), Type.Float))
      {
        var value = PlayerPrefs.GetFloat(key.ToString());
        floatCache[key] = value;
        return value;
      }

      HackDetected(key.ToString());
      PlayerPrefsElite.SetFloat(key.ToString(), 0f);
      // Notifies listeners of the reset.
      Updated(key.ToString());
      return 0f;
    }

    public float GetFloat(string key)
    {
      if (PlayerPrefsElite.VerifyFloat(key) || !ControlKey(key, Type.Float))
      {
        return PlayerPrefs.GetFloat(key);
      }

      HackDetected(key);
      PlayerPrefsElite.SetFloat(key, 0f);
      Updated(key);
      return 0f;
    }

    public void SetString(StoredString key, string val) { SetString(key.ToString(), val); }
    public void SetString(string key, string val)
    {
      PlayerPrefsElite.SetString(key, val);
      
        Updated(key);
    }
    public string GetString(StoredString key) { return GetString(key.ToString()); }
    public string GetString(string key)
    {
      if (PlayerPrefsElite.VerifyString(key) || !ControlKey(key, Type.String))
      {
        return PlayerPrefs.GetString(key);
      }

      HackDetected(key);
      // A rejected string yields the marker ErrOnLoad and leaves the stored value unchanged.
      return "ErrOnLoad";
    }

    public void SetStringArray(StoredStringArray key, string[] val) { SetStringArray(key.ToString(), val); }
    public void SetStringArray(string key, string[] val)
    {
      PlayerPrefsElite.SetStringArray(key, val);
      
        Updated(key);
    }
    public string[] GetStringArray(StoredStringArray key) { return GetStringArray(key.ToString()); }
    public string[] GetStringArray(string key)
    {
      if (PlayerPrefsElite.VerifyArray(key) || !ControlKey(key, Type.StringArray))
      {
        return PlayerPrefsElite.GetStringArray(key);
      }

      HackDetected(key);
      // A rejected string array returns one empty element, so callers see length 1.
      return new string[] { string.Empty };
    }

    public void SetIntArray(StoredIntArray key, int[] val) { SetIntArray(key.ToString(), val); }
    public void SetIntArray(string key, int[] val)
    {
      PlayerPrefsElite.SetIntArray(key, val);

      
        Updated(key);
    }
    public int[] GetIntArray(StoredIntArray key) { return GetIntArray(key.ToString()); }
    public int[] GetIntArray(string key)
    {
      if (PlayerPrefsElite.VerifyArray(key) || !ControlKey(key, Type.IntArray))
      {
        return PlayerPrefsElite.GetIntArray(key);
      }

      HackDetected(key);
      // A rejected int array returns an empty array.
      return new int[0];
    }

    public void SetFloatArray(StoredFloatArray key, float[] val) { SetFloatArray(key.ToString(), val); }
    public void SetFloatArray(string key, float[] val)
    {
      PlayerPrefsElite.SetFloatArray(key, val);
      
        Updated(key);
    }
    public float[] GetFloatArray(StoredFloatArray key)
    {
      if (PlayerPrefsElite.VerifyArray(key.ToString()) || !ControlKey(key.ToString(), Type.FloatArray))
      {
        return PlayerPrefsElite.GetFloatArray(key.ToString());
      }

      HackDetected(key.ToString());
      // A rejected float array returns the single value 0.
      return new float[] { 0 };
    }

    /// <summary>
    /// Text that parses as an int takes the int path, otherwise the float path. An int such as 3
    /// aimed at a float key fails the StoredInt parse and returns false, unless that name is also a
    /// StoredInt member. Unparsable text and int keys containing '|' return true without changes.
    /// Any exception returns false.
    /// </summary>
    public bool EditValues(string key, Operation operation, string value)
    {
      string[] identifiers = key.Split('|');

      try
      {
        int valueInt;
        if (int.TryParse(value, out valueInt))
        {
          if (identifiers.Length != 1)
          {
            return true;
          }

          StoredInt parsedKey = (StoredInt)Enum.Parse(typeof(StoredInt), identifiers[0]);

          if (operation == Operation.Set)
          {
            // Set writes under the key text as given, while Add and Substract use the parsed enum
            // member.
            SetInt(key, valueInt);
          }
          else if (operation == Operation.Add)
          {
            AddToInt(parsedKey, valueInt);
          }
          else
          {
            SubstractToInt(parsedKey, valueInt);
          }
        }
        else
        {
          float valueFloat;
          if (!float.TryParse(value, out valueFloat))
          {
            return true;
          }

          // Only the part before the first '|' names the float key.
          StoredFloat parsedKey = (StoredFloat)Enum.Parse(typeof(StoredFloat), identifiers[0]);

          if (operation == Operation.Set)
          {
            SetFloat(parsedKey, valueFloat);
          }
          else if (operation == Operation.Add)
          {
            AddToFloat(parsedKey, valueFloat);
          }
          else
          {
            SubstractToFloat(parsedKey, valueFloat);
          }
        }

        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }
  }
}
