using UnityEngine;
using UnityEngine.Events;

namespace DG.Common
{
	/// <summary>
	/// Checks Condition every period seconds of real time and runs action once, the first time it holds.
	/// </summary>
	public abstract class PeriodicActionWithContidion : MonoBehaviour
	{
		public float period = 60f;
		public UnityEvent action = new UnityEvent();

		public abstract bool Condition();

		protected virtual void Start()
		{
			InvokeRepeating("Check", period, period);
		}

		void Check()
		{
			if (Condition())
			{
				CancelInvoke("Check");
				action.Invoke();
			}
		}
	}
}
