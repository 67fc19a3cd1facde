// Stand-in for the Unity engine's Application. It plays the game's device, an Android phone; the data
// folder is named by the environment variable GAME_DATA_DIR.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsEditor = 7, Android = 11, IPhonePlayer = 8, LinuxPlayer = 13 }

    public enum SystemLanguage { Chinese = 6, Czech = 7, English = 10, French = 14, German = 15, Russian = 30, Spanish = 34, Unknown = 42 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static int targetFrameRate { get; set; }

        public static string version { get { return "1.0"; } }

        /// <summary>The app's package name on the phone.</summary>
        public static string identifier { get { return "com.beldera.tetrun"; } }

        /// <summary>Calls a function of the web page around a web build; a phone has none.</summary>
        public static void ExternalCall(string functionName, params object[] args) { }

        /// <summary>The phone's language; the host may set it.</summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static string dataPath { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void OpenURL(string url) { Debug.Log("Opening URL: " + url); }

        public static void Quit() { EngineLoop.QuitRequested = true; }

        internal static void RaiseQuitting() { quitting?.Invoke(); }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }
}
