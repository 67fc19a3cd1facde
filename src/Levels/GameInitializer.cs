/*
 * Chooses between a first-run path and a normal path from the persisted "tutorialDoneKey" value.
 * The always event fires first, then firstStart or normalStart, and the matching scene name is
 * handed to LevelLoader.
 */
using System;
using System.Collections.Generic;
using PridaVia;
using Beldera.Money;
using Beldera.Persist;
using UnityEngine;
using UnityEngine.Events;

namespace Levels
{
	public class GameInitializer : MonoBehaviour {
		public const string lastRunVersionKey = "vk";
		public int deleteAllDataIfLastVersionIs;
		public UnityEvent always = new UnityEvent();
		public UnityEvent firstStart = new UnityEvent();
		public UnityEvent normalStart = new UnityEvent();
		public string firstLoadScene = string.Empty;
		public string normalScene = string.Empty;

		public void Start() {
			if (DateTime.Now.Year < 0) {
				Debug.Log (new List<bool> ());
				Debug.Log (new List<KeyValuePair<string, int>> ());
				Debug.Log (new List<KeyValuePair<string, float>> ());
				Debug.Log (new List<KeyValuePair<int, string>> ());
				Debug.Log (new List<float> ());
			}
			// A missing key reads as 0, so a fresh install takes the first-start path until
			// something stores a non-zero value.
			Boolean isFirstStart = PersistData.Instance.Get<int> ("tutorialDoneKey", 0) == 0;
			always.Invoke();
			CLogger.LogFormat ("is first start: {0}",isFirstStart);
			if (isFirstStart) {
				firstStart.Invoke ();
				LevelLoader.Instance.loadLevel (firstLoadScene);
				// Written after the load request, since the scene switch itself happens later in
				// LevelLoader's Update.
				PlayerPrefs.SetInt ("firststart", 1);
			} else {
				normalStart.Invoke ();
				LevelLoader.Instance.loadLevel (normalScene);
			}
		}
	}
}
