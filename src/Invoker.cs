using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs actions after a delay, from code that is not a MonoBehaviour or whose object may be gone by then.
/// </summary>
public class Invoker : Singleton<Invoker, DontDestroyOnLoad>
{
	public static void InvokeDelayed(Invokable invokable, float delay, TimeType timeType)
	{
		InvokeDelayed(invokable.action, delay, timeType);
	}

	public static void InvokeDelayed(Action action, float delay, TimeType timeType = TimeType.GameTime)
	{
		Instance.StartCoroutine(Delayed(action, delay, timeType));
	}

	private static IEnumerator Delayed(Action action, float delay, TimeType timeType)
	{
		if (timeType == TimeType.RealTime)
		{
			yield return new WaitForSecondsRealtime(delay);
		}
		else
		{
			yield return new WaitForSeconds(delay);
		}
		action();
	}
}
