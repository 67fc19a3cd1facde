/*
 * Filters log output and forwards it to Unity's default logger, with its settings kept in a
 * ScriptableObject asset loaded from Resources. The static Log, Warning and Error methods ask
 * Instance whether to emit, and the typed variants prefix the text with "#TypeName#". Per-type
 * switches live in perScriptMessageEnable and are copied into hash sets by buildHashTables, which
 * has to run after that list changes; Instance and addNew both do so. Error output is emitted in
 * every case.
 */
using AdvancedInspector;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace PridaVia
{
	[CreateAssetMenu(fileName = "loggerSettings", menuName = "Beldera/Logger settings")]
	public class CLogger : ScriptableObject, AdvancedInspector.IDataChanged, ILogHandler
	{
		[Serializable]
		public class Setting : IEquatable<Setting>
		{
			[Expandable(false)][SerializeField][HideInInspector]
			public SerializableSystemType type;

			public bool log;

			public bool error;

			public bool warning;

			public Setting(Type type, bool log, bool warning, bool error)
			{
				this.type = new SerializableSystemType(type);
				this.log = log;
				this.error = error;
				this.warning = warning;
			}

			public override string ToString()
			{
				return (type != null) ? type.ToString() : "error";
			}

			public bool Equals(Setting other)
			{
				return type == other.type;
			}

			/// <summary>
			/// Any value other than Log and Warning is treated as Error.
			/// </summary>
			public bool typeToValue(LogType lt)
			{
				switch (lt)
				{
				case LogType.Log:
					return log;
				case LogType.Warning:
					return warning;
				default:
					return error;
				}
			}
		}

		public enum LogType
		{
			Log,
			Warning,
			Error
		}

		[SerializeField]
		public List<Setting> perScriptMessageEnable = new List<Setting>();

		private static CLogger _instance;

		[HideInInspector]
		public HashSet<Type> allowedLog;

		[HideInInspector]
		public HashSet<Type> allowedError;

		[HideInInspector]
		public HashSet<Type> allowedWargning;

		[HideInInspector]
		public HashSet<Type> all;

		public bool defaultLogValueForNew;

		public bool defaultWarningValueForNew = true;

		public bool defaultErrorValueForNew = true;

		public bool globalAllow = true;

		public bool CLoggerMessages;

		/// <summary>
		/// Captured once when the class initialises, and every message goes through it.
		/// </summary>
		private static ILogger logger = Debug.unityLogger;

		public event AdvancedInspector.GenericEventHandler OnDataChanged;

		public static CLogger Instance
		{
			get
			{
				if (_instance == null)
				{
					// If the asset is missing, an error is logged and an empty in-memory instance
					// with default switches is used.
					_instance = Resources.Load<CLogger>("loggerSettings");
					if (_instance == null)
					{
						Debug.LogError("Missing Logger settings");
						_instance = ScriptableObject.CreateInstance<CLogger>();
						_instance.buildHashTables();
					}
					else
					{
						_instance.buildHashTables();
					}
				}
				return _instance;
			}
		}

		public bool typeToValueDefault(LogType lt)
		{
			switch (lt)
			{
			case LogType.Log:
				return defaultLogValueForNew;
			case LogType.Warning:
				return defaultWarningValueForNew;
			default:
				return defaultErrorValueForNew;
			}
		}

		public void addNew(Type t)
		{
			// Appends a setting built from the current defaults and rebuilds the sets so the new
			// type takes effect.
			perScriptMessageEnable.Add(new Setting(t, defaultLogValueForNew, defaultWarningValueForNew, defaultErrorValueForNew));
			buildHashTables();
		}

		public bool debugModeLog<T>()
		{
			// Typed logs depend only on the build and globalAllow: they are off outside debug
			// builds, and otherwise follow globalAllow.
			if (Debug.isDebugBuild)
			{
				return globalAllow;
			}
			return false;
		}

		public bool debugModeLog()
		{
			// Untyped logs ignore the build type and need both globalAllow and
			// defaultLogValueForNew.
			return globalAllow && defaultLogValueForNew;
		}

		public bool debugModeWarning()
		{
			return globalAllow && defaultWarningValueForNew;
		}

		public bool debugModeError()
		{
			return true;
		}

		public bool debugModeWarning<T>()
		{
			if (Debug.isDebugBuild)
			{
				// Typed warnings also need T to be in the warning set built by buildHashTables.
				return globalAllow && allowedWargning.Contains(typeof(T));
			}
			return false;
		}

		public bool debugModeError<T>()
		{
			return true;
		}

		public static void Log<T>(object message)
		{
			if (Instance.debugModeLog<T>())
			{
				// A message for type Foo comes out as "#Foo#text".
				logger.Log("#" + typeof(T).Name + "#" + message);
			}
		}

		public static void Log(object message)
		{
			if (Instance.debugModeLog())
			{
				logger.Log(message);
			}
		}

		public static void LogWarning<T>(string message)
		{
			if (Instance.debugModeWarning<T>())
			{
				logger.Log(UnityEngine.LogType.Warning, "#" + typeof(T).Name + "#" + message);
			}
		}

		public static void LogWarning(string message)
		{
			if (Instance.debugModeWarning())
			{
				logger.Log(UnityEngine.LogType.Warning, message);
			}
		}

		public static void LogError<T>(string message)
		{
			if (Instance.debugModeError<T>())
			{
				logger.Log(UnityEngine.LogType.Error, "#" + typeof(T).Name + "#" + message);
			}
		}

		public static void LogError(string message)
		{
			if (Instance.debugModeError())
			{
				logger.Log(UnityEngine.LogType.Error, message);
			}
		}

		public static void LogFormat<T>(string message, params object[] args)
		{
			if (Instance.debugModeLog<T>())
			{
				logger.LogFormat(UnityEngine.LogType.Log, "#" + typeof(T).Name + "#" + message, args);
			}
		}

		public static void LogFormat(string message, params object[] args)
		{
			if (Instance.debugModeLog())
			{
				logger.LogFormat(UnityEngine.LogType.Log, message, args);
			}
		}

		public static void LogWarningFormat<T>(string message, params object[] args)
		{
			if (Instance.debugModeWarning<T>())
			{
				logger.LogFormat(UnityEngine.LogType.Warning, "#" + typeof(T).Name + "#" + message, args);
			}
		}

		public static void LogWarningFormat(string message, params object[] args)
		{
			if (Instance.debugModeWarning())
			{
				logger.LogFormat(UnityEngine.LogType.Warning, message, args);
			}
		}

		public static void LogErrorFormat<T>(string message, params object[] args)
		{
			if (Instance.debugModeError<T>())
			{
				logger.LogFormat(UnityEngine.LogType.Error, "#" + typeof(T).Name + "#" + message, args);
			}
		}

		public static void LogErrorFormat(string message, params object[] args)
		{
			if (Instance.debugModeError())
			{
				logger.LogFormat(UnityEngine.LogType.Error, message, args);
			}
		}

		public void DataChanged()
		{
		}

		/// <summary>
		/// The ILogHandler members pass straight through to the captured logger without filtering.
		/// </summary>
		public void LogFormat(UnityEngine.LogType logType, UnityEngine.Object context, string format, params object[] args)
		{
			logger.LogFormat(logType, context, format, args);
		}

		public void LogException(Exception exception, UnityEngine.Object context)
		{
			logger.LogException(exception, context);
		}

		public void buildHashTables()
		{
			// The sets are rebuilt from scratch each time, so removed settings drop out, and every
			// configured type enters all whatever its flags.
			allowedLog = new HashSet<Type>();
			allowedWargning = new HashSet<Type>();
			allowedError = new HashSet<Type>();
			all = new HashSet<Type>();
			foreach (Setting perScriptMessage in perScriptMessageEnable)
			{
				if (perScriptMessage.log)
				{
					allowedLog.Add(perScriptMessage.type.SystemType);
				}
				if (perScriptMessage.warning)
				{
					allowedWargning.Add(perScriptMessage.type.SystemType);
				}
				if (perScriptMessage.error)
				{
					allowedError.Add(perScriptMessage.type.SystemType);
				}
				all.Add(perScriptMessage.type.SystemType);
			}
		}
	}
}
