/*
 * Loads scenes asynchronously behind a full-screen fade and holds messages addressed to scenes by
 * name. loadLevel starts a coroutine that begins loading with activation held back. Update then
 * fades the black image in, calls SwitchScene once the image is opaque enough, and fades back out
 * after the new scene is active. Messages queued with AddMessage go to receivers while their scene
 * is active, either when a receiver registers or on ProccessAllMesagges, and delivered ones are
 * dropped at the next scene switch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AdvancedInspector;
using PridaVia;
using Beldera.Persist;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Levels
{
	public class LevelLoader : Singleton<LevelLoader>
	{
		public float speed = 1;
		private string sceneName = string.Empty;
		public Animation loading;
		public Image fillProgress;
		public float progress;

		public Image black;
		bool isLoading;
		[Inspect]
		readonly List<MessageForLevel> messages = new List<MessageForLevel>();

		private readonly List<MessageForLevel> messagesToRemove = new List<MessageForLevel>();

		public delegate void MessageSend (MessageForLevel message);

		/// <summary>
		/// Holds the first instance to run Start; any later LevelLoader destroys its own game
		/// object.
		/// </summary>
		static LevelLoader uniqueTest;

		MessageSend messageReceivers;

		AsyncOperation async = null;
		bool fadingOut;

		void Start() {
			if (Application.isPlaying)
				DontDestroyOnLoad (gameObject);
			if (uniqueTest == null) {
				uniqueTest = this;
			} else {
				DestroyImmediate (gameObject);
			}
		}

		public void AddReceiver(MessageSend func) {
			messageReceivers += func;
			// A new receiver immediately gets every pending message for the active scene, and only
			// that receiver is called.
			ProcessMessages (func);
		}

		public void RemoveReceiver(MessageSend func) {
			messageReceivers -= func;
		}

		public void ProccessAllMesagges()
		{
			ProcessMessages (messageReceivers);
		}
		/// <summary>
		/// With a non-empty group, only the first queued message of that group is checked: a higher
		/// queued priority drops the new message, otherwise the queued one is replaced. For
		/// example, with priority 2 queued, a new priority 1 is dropped, while a new priority 2 or
		/// 3 replaces it. An empty group always appends.
		/// </summary>
		public void AddMessage(string levelName, string action, int parameter = -1, string group = "", int priority = 1) {
			if (!group.Equals (string.Empty)) {
				MessageForLevel messageToRemove = null;
				foreach (var message in messages) {
					if (message.group.Equals (group)) {
						if (message.priority > priority) {
							CLogger.LogFormat<LevelLoader> ("Message ({0}) can't be added. Higher priority message was already registered.", action);
							return;
						}
						messageToRemove = message;
						CLogger.LogFormat<LevelLoader> ("Message ({0}) was replaced by message {1} with higher priority.", message.action, action);
						break;
					}
				}
				if (messageToRemove != null) {
					messages.Remove(messageToRemove);
				}
			}
			messages.Add(new MessageForLevel { levelName = levelName, action = action, parameter = parameter, group = group, priority = priority});
			CLogger.LogFormat<LevelLoader> ("adding message. Message count {0} ",messages.Count);
		}

		public void ClearMessages() {
			messages.Clear ();
		}

		void Awake() {
			// Starts fully opaque, so the first scene appears by fading out in Update while no
			// load is running.
			Color c = black.color;
			c.a = 1;
			black.color = c;
		}

		public void loadLevel(string name) {
			// Calls made while a load is running are ignored.
			if (!isLoading) {
				sceneName = name;
				isLoading = true;
				StartCoroutine (LoadScene());
			}
		}

		IEnumerator LoadScene()
		{
			if (sceneName != string.Empty) {
				try { 
					async = SceneManager.LoadSceneAsync (sceneName);
					if (async != null) {
						// Holding activation keeps progress at or below 0.9 and lets Update fade
						// to black before the switch.
						async.allowSceneActivation = false;
						CLogger.LogFormat<LevelLoader> ("start loading {0}", sceneName);
					} else {
						// A null operation or an exception clears isLoading, so a later loadLevel
						// call can try again.
						isLoading = false;
					}
				} catch (Exception e){
					Console.WriteLine (e);
					isLoading = false;
				}
				yield return async;
			} else {
				isLoading = false;
			}
		}

		void SwitchScene() {
			// Delivered messages are removed here rather than on delivery, so every receiver
			// registered in the outgoing scene can still see them.
			foreach (var message in messagesToRemove) {
				messages.Remove (message);
			}
			messagesToRemove.Clear ();
			CLogger.Log<LevelLoader> ("switching");
			// Saves before activation lets the new scene start.
			PersistData.Instance.Save (true);
			if (async != null) {
				async.allowSceneActivation = true;
			}
		}

		public void ProcessMessages(MessageSend func) {
			CLogger.Log<LevelLoader> ("sending messages");
			string sceneName = SceneManager.GetActiveScene ().name;
			foreach (var message in messages) {
				if (sceneName.Equals (message.levelName)) {
					CLogger.LogFormat<LevelLoader> ("checking message {0}, waiters: {1}",message.action,messageReceivers.GetInvocationList().Length);
					// Counts deliveries, since one message can reach several receivers before the
					// switch.
					message.usedCount++;
					messagesToRemove.Add (message);
					try {
						func.Invoke (message);
					} catch (Exception e) {
						Debug.LogErrorFormat("Error while sending level message: {0}\n Stack trace:\n{1}",e.Message,e.StackTrace);
						// Rethrowing stops the loop, so messages later in the list are not
						// delivered in this pass.
						throw;
					}
				}
			}
		}

		void Update() {
			// A frame longer than 0.3 s advances neither the fade nor the progress bar.
			if (Time.unscaledDeltaTime > 0.3f) {
				return;
			}
			if (async != null && progress >= 0.9f && !fadingOut)
			{
				// first lets get black and switch scene
				if (black.color.a >= 1.3f) {
					fadingOut = true;
					SwitchScene();
					CLogger.Log<LevelLoader>("done loading");
					isLoading = false;
				}
				if (!black.IsActive ()) {
					Color a = black.color;
					a.a = 0;
					black.color = a;
					black.gameObject.SetActive (true);
				}
				// loading done - fade to black
				Color c = black.color;
				c.a += Time.unscaledDeltaTime * speed;
				black.color = c;
			} else if (black.IsActive ()) {
				// loading finished, and scene is activated - fade out 
				if ((fadingOut && async.isDone) || async == null) {
					Color c = black.color;
					c.a -= Time.unscaledDeltaTime * speed;
					black.color = c;
					if (c.a <= 0) {
						black.gameObject.SetActive (false);
						fadingOut = false;
						async = null;
						progress = 0;
					}
				}
			}
			if (async != null) {
				progress = async.progress;
				if (fillProgress != null && !fillProgress.IsDestroyed ()) {
					// Maps the 0 to 0.9 range onto a full bar, so progress 0.45 fills half of it.
					fillProgress.fillAmount = progress / 0.9f;
				}
			}
		}

		public void setColor(Color c) {
			// Only the tint is kept; alpha 0 makes the next fade start from transparent.
			c.a = 0;
			black.color = c;
		}
	}
}
