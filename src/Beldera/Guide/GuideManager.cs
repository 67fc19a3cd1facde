/*
 * Runs a linear guide of serialized steps and keeps the current index in persistent storage under
 * guidePrefix plus "step". Update waits until the current step's condition passes, shows the step
 * and then disables itself. A perform call runs the step's end actions, moves the index and
 * re-enables Update for the next step. Every live manager registers in a static list so
 * GuideOperations can broadcast to all of them. A server-sourced change to the stored index can
 * close an open step.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Events;
using Facebook.Unity;
using Beldera.Persist;
using Beldera.JSONBase;

namespace Beldera.Guide
{
	public class GuideManager : MonoBehaviour
	{
		public enum State
		{
			WaitFor,
			Showed,
			End
		}

		/// <summary>
		/// Filled in Awake and emptied in OnDestroy; GuideOperations iterates it, so an
		/// unregistered manager never receives broadcasts.
		/// </summary>
		public static readonly List<GuideManager> instances = new List<GuideManager>();

		public GuideStep[] steps;
		public string guidePrefix = "guide_";

		private State state = State.WaitFor;
		GuideStep actual;

		/// <summary>
		/// -1 means the persisted index has not been read yet; the Step getter loads it on first
		/// use.
		/// </summary>
		private int step = -1;

		// Use this for initialization
		public void Awake()
		{
			instances.Add(this);
			// Reading Step here loads and rewinds the stored index before the persistence
			// subscription below can fire.
			var s = Step;
			Singleton<PersistData, DontDestroyOnLoad>.Instance.Subscribe(DisableIfLogged, guidePrefix + "step");
		}

		public void OnDestroy()
		{
			instances.Remove(this);
			PersistData.Unsubscribe(guidePrefix + "step", DisableIfLogged);
		}

		int Step
		{
			get
			{
				if (step == -1)
				{
					step = Singleton<PersistData, DontDestroyOnLoad>.Instance.Get<int>(guidePrefix + "step");
					// Rewinds to the nearest step that allows resuming, stopping at 0, which is
					// never checked. Example: stored 4, steps 4 and 3 not startable and step 2
					// startable gives 2. A stored value at or past steps.Length skips the loop and
					// means finished.
					while (step < steps.Length && step > 0 && steps[step].canStartFrom == false)
						step--;
				}
				return step;
			}
			set
			{
				step = value;
				// Every assignment is written back to persistence tagged Source.UserChange.
				Singleton<PersistData, DontDestroyOnLoad>.Instance.Set(guidePrefix + "step", value, true, Source.UserChange, true);
			}
		}

		public void DisableIfLogged(Source source)
		{
			// Acts only on server-sourced changes that mark the guide finished while a step is
			// current; the write below is tagged Source.UserChange, not Server, so it does not
			// satisfy this test.
			if (source == Source.Server && Singleton<PersistData, DontDestroyOnLoad>.Instance.Get<int>(guidePrefix + "step") >= steps.Length && actual != null)
			{
				actual.onEnd.Invoke();
				// steps.Length is the finished value, so the next Update disables the component.
				Step = steps.Length;
			}
		}

		// Update is called once per frame
		public void Update()
		{
			if (Step >= steps.Length)
			{
				enabled = false;
				return;
			}

			actual = steps[Step];

			if (state == State.WaitFor)
			{
				// A step with no condition shows on the first Update that reaches it. Disabling
				// right after Show keeps onShow from firing every frame; a perform call re-enables
				// the component.
				if (actual.waitFor == null || actual.waitFor.Result())
				{
					actual.Show();
					enabled = false;
				}
			}
		}

		public void PerformActual()
		{
			PerformActual(-1);
		}

		public void PerfowmActualBackward()
		{
			PerformActual(Step - 1);
		}

		public void PerformActual(int toStep)
		{
			state = State.WaitFor;
			// Ignored until Update has picked a step, so calls before the first Update do nothing.
			if (actual != null)
			{
				actual.Perform();
				// -1 advances by one; any other value jumps to that index.
				if (toStep == -1)
					Step++;
				else
					Step = toStep;
				enabled = true;
			}
		}

		public void PerformStep(string name)
		{
			if (actual == null) return;
			// Broadcast calls for other steps are ignored, so only a manager whose current step
			// has this name advances.
			if (!actual.name.Equals(name)) return;

			state = State.WaitFor;
			actual.Perform();
			Step++;
			enabled = true;
		}

		public void ResetGuide()
		{
			// Persists index 0; Update picks it up the next time the component is enabled.
			Step = 0;
		}
	}
}
