// Stand-in for the Unity engine's SystemInfo: the device is an Android phone whose unique id is made once
// and kept in a file in Application.persistentDataPath.
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static readonly object sync = new object();
        static string cachedPath, cachedId;

        /// <summary>32 hex digits, made on first use and kept in the data folder's "device_id" file.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                lock (sync)
                {
                    var path = Path.Combine(Application.persistentDataPath, "device_id");
                    if (path == cachedPath && cachedId != null)
                        return cachedId;
                    string id = File.Exists(path) ? File.ReadAllText(path).Trim() : null;
                    if (string.IsNullOrEmpty(id))
                    {
                        id = Guid.NewGuid().ToString("N");
                        File.WriteAllText(path, id);
                    }
                    cachedPath = path;
                    cachedId = id;
                    return id;
                }
            }
        }

        public static string deviceModel { get { return "Android phone"; } }
        public static string deviceName { get { return "Phone"; } }
        public static string operatingSystem { get { return "Android OS 10"; } }
    }
}
