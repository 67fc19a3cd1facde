// Stand-in for the Unity engine's PlayerPrefs: typed values kept in a JSON file in Application.persistentDataPath,
// read when first used and written by Save (and by the player loop when the app pauses or quits).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// This stub has no DeleteKey, which Unity's PlayerPrefs provides for removing a single key.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static readonly object sync = new object();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        var stored = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath));
                        foreach (var pair in stored)
                            values[pair.Key] = pair.Value is long ? (object)(int)(long)pair.Value : pair.Value is double ? (object)(float)(double)pair.Value : pair.Value;
                    }
                }
                return values;
            }
        }

        internal static void Reload() { lock (sync) values = null; }

        static T Get<T>(string key, T defaultValue)
        {
            lock (sync)
            {
                object value;
                return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
            }
        }

        static void Set(string key, object value) { lock (sync) Values[key] = value; }

        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static string GetString(string key) { return Get(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static bool HasKey(string key) { lock (sync) return Values.ContainsKey(key); }

        public static void DeleteAll() { lock (sync) Values.Clear(); }

        public static void Save()
        {
            lock (sync)
            {
                if (values != null) File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }
    }
}
