// Replacement for the PlayerPrefs Elite library: values go to PlayerPrefs with a keyed hash beside them,
// so a value changed behind its back fails the Verify* check. Arrays are kept as JSON text.
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

public static class PlayerPrefsElite
{
    const string HashSuffix = "#h";
    static readonly byte[] secret = Encoding.UTF8.GetBytes("PlayerPrefsElite");

    static string Hash(string kind, string key, string value)
    {
        using (var hmac = new HMACSHA256(secret))
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(kind + "|" + key + "|" + value)));
    }

    static void Sign(string kind, string key, string value) { PlayerPrefs.SetString(key + HashSuffix, Hash(kind, key, value)); }

    static bool Check(string kind, string key, string value)
    {
        return PlayerPrefs.HasKey(key) && PlayerPrefs.GetString(key + HashSuffix) == Hash(kind, key, value);
    }

    static string Text(float value) { return value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        Sign("int", key, value.ToString());
    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
        Sign("float", key, Text(value));
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        Sign("string", key, value);
    }

    static void SetArray(string key, object array)
    {
        var json = JsonConvert.SerializeObject(array);
        PlayerPrefs.SetString(key, json);
        Sign("array", key, json);
    }

    public static void SetStringArray(string key, string[] value) { SetArray(key, value); }
    public static void SetIntArray(string key, int[] value) { SetArray(key, value); }
    public static void SetFloatArray(string key, float[] value) { SetArray(key, value); }

    static T[] GetArray<T>(string key)
    {
        var json = PlayerPrefs.GetString(key);
        return string.IsNullOrEmpty(json) ? new T[0] : JsonConvert.DeserializeObject<T[]>(json);
    }

    public static string[] GetStringArray(string key) { return GetArray<string>(key); }
    public static int[] GetIntArray(string key) { return GetArray<int>(key); }
    public static float[] GetFloatArray(string key) { return GetArray<float>(key); }

    public static bool VerifyInt(string key) { return Check("int", key, PlayerPrefs.GetInt(key).ToString()); }
    public static bool VerifyFloat(string key) { return Check("float", key, Text(PlayerPrefs.GetFloat(key))); }
    public static bool VerifyString(string key) { return Check("string", key, PlayerPrefs.GetString(key)); }
    public static bool VerifyArray(string key) { return Check("array", key, PlayerPrefs.GetString(key)); }
}
