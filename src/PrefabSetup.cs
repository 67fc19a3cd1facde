using UnityEngine;

/// <summary>
/// Settings kept on a prefab in Resources, named after the type. The setup registers itself as
/// the shared instance when it is constructed; the prefab is loaded on the first use when no
/// instance exists yet.
/// </summary>
public class PrefabSetup<T> : MonoBehaviour where T : PrefabSetup<T>
{
	protected static T _instance;

	public static T Instance {
		get {
			if (_instance == null) {
				T loaded = Resources.Load<T>(typeof(T).Name);
				if (loaded != null) {
					_instance = loaded;
				}
			}
			return _instance;
		}
	}
}
