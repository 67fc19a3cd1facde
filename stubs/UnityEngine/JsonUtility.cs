// Stand-in for the Unity engine's JsonUtility: the engine's serialization rules, handed to Json.NET.
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, Serialization.Settings); }

        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, Serialization.Settings); }
    }
}
