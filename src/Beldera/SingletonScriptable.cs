using UnityEngine;

namespace Beldera
{
	/// <summary>
	/// A settings asset reached from anywhere: the asset in Resources named after the type.
	/// </summary>
	public class SingletonScriptable<T> : ScriptableObject where T : ScriptableObject
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = Resources.Load<T>(typeof(T).Name);
				}
				return _instance;
			}
		}
	}
}
