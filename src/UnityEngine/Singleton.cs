using System;

namespace UnityEngine
{
	/// <summary>
	/// One component of type T reached from anywhere: the one in the loaded scenes, else a new GameObject that
	/// holds it. Singleton&lt;T&gt;.Instance and Singleton&lt;T, L&gt;.Instance are the same object.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;

		/// <summary>
		/// Set once the application quits, so teardown code can tell that it must not create a new instance.
		/// </summary>
		public static bool applicationIsQuitting { get; private set; }

		static Singleton()
		{
			Application.quitting += () => applicationIsQuitting = true;
		}

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();
					if (_instance == null)
					{
						var holder = new GameObject(typeof(T).Name);
						// Made on demand for a singleton that lives across scenes: it must survive loads too.
						if (typeof(Singleton<T, DontDestroyOnLoad>).IsAssignableFrom(typeof(T)))
						{
							DontDestroyOnLoad(holder);
						}
						_instance = holder.AddComponent<T>();
					}
				}
				return _instance;
			}
		}

		/// <summary>
		/// True when an instance is loaded; never creates one.
		/// </summary>
		public static bool Exists
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();
				}
				return _instance != null;
			}
		}

		protected virtual void Awake()
		{
			if (_instance == null)
			{
				_instance = this as T;
			}
		}

		protected virtual void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}
	}

	/// <summary>
	/// A singleton whose lifetime across scene loads is named by L (DontDestroyOnLoad or DestroyOnLoad).
	/// </summary>
	public class Singleton<T, L> : Singleton<T> where T : MonoBehaviour
	{
	}
}
