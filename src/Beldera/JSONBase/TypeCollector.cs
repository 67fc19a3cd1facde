/*
 * Maps a runtime Type to the matching generic JSONBaseManager.getDatabase<T> call, passing on the
 * type's simple name and the optional source. Each supported type needs its own branch because T
 * must be fixed at compile time, and any other type logs an error and returns null.
 */
using PridaVia;
using System;
using UnityEngine;

namespace Beldera.JSONBase
{
	public static class TypeCollector
	{
		public static IDatabase getDb(Type type, string source = null)
		{
			if (type == typeof(TrickInfo))
			{
				return JSONBaseManager.getDatabase<TrickInfo>(type.Name, source);
			}
			if (type == typeof(Gesturator.Gesture))
			{
				return JSONBaseManager.getDatabase<Gesturator.Gesture>(type.Name, source);
			}
			if (type == typeof(MotionModeManager.AnimationState))
			{
				return JSONBaseManager.getDatabase<MotionModeManager.AnimationState>(type.Name, source);
			}
			if (type == typeof(CornerCrashChecker.CornerCrashState))
			{
				return JSONBaseManager.getDatabase<CornerCrashChecker.CornerCrashState>(type.Name, source);
			}
			if (type == typeof(MatchOffset))
			{
				return JSONBaseManager.getDatabase<MatchOffset>(type.Name, source);
			}
			if (type == typeof(TutorialStep))
			{
				return JSONBaseManager.getDatabase<TutorialStep>(type.Name, source);
			}
			if (type == typeof(Beldera.Challenges.Challenge))
			{
				return JSONBaseManager.getDatabase<Beldera.Challenges.Challenge>(type.Name, source);
			}
			if (type == typeof(Hint))
			{
				return JSONBaseManager.getDatabase<Hint>(type.Name, source);
			}
			Debug.LogError("Add " + type.Name + " to TypeCollector!");
			return null;
		}
	}
}
