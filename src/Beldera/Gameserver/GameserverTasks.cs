using System;
using System.Collections.Generic;
using System.Linq;

namespace Beldera.Gameserver
{
	/// <summary>
	/// Named steps of the session that callbacks wait for, and actions posted to run on the main
	/// thread on the next frame.
	/// </summary>
	public class GameserverTasks
	{
		private readonly HashSet<string> pending = new HashSet<string>();
		private readonly List<KeyValuePair<string[], Action>> waiting = new List<KeyValuePair<string[], Action>>();

		/// <summary>
		/// Marks a step as not ready yet.
		/// </summary>
		public void Wait(string key)
		{
			pending.Add(key);
		}

		/// <summary>
		/// Marks the steps as not ready and runs the action once all of them are ready.
		/// </summary>
		public void Wait(string[] keys, Action action)
		{
			pending.UnionWith(keys);
			waiting.Add(new KeyValuePair<string[], Action>(keys, action));
		}

		public void Ready(string key)
		{
			pending.Remove(key);
			foreach (var wait in waiting.ToArray())
			{
				if (wait.Key.Any(pending.Contains)) continue;
				waiting.Remove(wait);
				if (wait.Value != null) wait.Value();
			}
		}

		public void PostOnExecuteSync(Action action)
		{
			Invoker.InvokeDelayed(action, 0f, TimeType.RealTime);
		}
	}
}
