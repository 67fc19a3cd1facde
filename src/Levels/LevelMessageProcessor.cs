/*
 * Lets a scene react to LevelLoader messages: each configured entry pairs an action string with an
 * int event.
 */
using PridaVia;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Levels
{
	[Serializable]
	public class UnityEventInt:UnityEvent<int>{
	}
	[Serializable]
	public class MessageProccess
	{
		public string message;
		public UnityEventInt onReceived = new UnityEventInt();
	}
	public class LevelMessageProccessor : MonoBehaviour
	{
		[SerializeField]
		public MessageProccess[] proccesses;
		public void Awake()
		{
			// Registering delivers any pending messages for the active scene at once.
			LevelLoader.Instance.AddReceiver(MessageReceived);
		}
		public void OnDestroy()
		{
			if (LevelLoader.Exists) {
				LevelLoader.Instance.RemoveReceiver (MessageReceived);
			}
		}
		void MessageReceived(MessageForLevel message)
		{
			for (int i = 0; i < proccesses.Length; i++) {
				// Every entry whose action matches fires, and each one receives the message's
				// parameter.
				if (proccesses [i].message.Equals (message.action)) {
					proccesses [i].onReceived.Invoke (message.parameter);
				}
			}
		}
	}

}
