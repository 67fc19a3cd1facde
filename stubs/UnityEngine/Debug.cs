// Stand-in for the Unity engine's Debug and its logger: one line a message on standard output,
// warnings and errors marked, each also raised as Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        void Log(object message);
        void Log(LogType logType, object message);
        void LogFormat(LogType logType, string format, params object[] args);
    }

    public class Logger : ILogger
    {
        static readonly object outputLock = new object();

        public void Log(object message) { Log(LogType.Log, message); }

        public void Log(LogType logType, object message) { Write(logType, message == null ? "Null" : message.ToString()); }

        public void LogFormat(LogType logType, string format, params object[] args) { Write(logType, string.Format(format, args)); }

        public void LogFormat(LogType logType, Object context, string format, params object[] args) { LogFormat(logType, format, args); }

        public void LogException(Exception exception, Object context) { Write(LogType.Exception, exception.ToString()); }

        static void Write(LogType type, string message)
        {
            string mark = type == LogType.Log ? string.Empty : type == LogType.Warning ? "[Warning] " : type == LogType.Exception ? "[Exception] " : "[Error] ";
            lock (outputLock)
            {
                Console.Out.WriteLine(mark + message);
                Console.Out.Flush();
                // Unity passes a stack trace as the second argument; this stub passes an empty
                // one, and an exception's ToString, trace included, becomes the message.
                Application.RaiseLog(message, string.Empty, type);
            }
        }
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();

        /// <summary>The stand-in plays a development build, so debug-only logging is on.</summary>
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { unityLogger.Log(LogType.Log, message); }
        /// <summary>
        /// Unity links the entry to context in the editor console; this stub drops context, as does
        /// the LogFormat overload that takes one.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { unityLogger.LogFormat(LogType.Log, format, args); }
        public static void LogWarning(object message) { unityLogger.Log(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { unityLogger.LogFormat(LogType.Warning, format, args); }
        public static void LogError(object message) { unityLogger.Log(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { unityLogger.LogFormat(LogType.Error, format, args); }
        public static void LogException(Exception exception) { unityLogger.LogException(exception, null); }

        /// <summary>Pauses the editor; a player has no editor, so it does nothing.</summary>
        public static void Break() { }

        /// <summary>A line seen only in the editor's scene view: nothing is drawn.</summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
    }
}
