using UnityEngine;

/// <summary>
/// The root of the "permanent" scene. It lives across scene loads, so the scene is loaded once.
/// </summary>
public class PermanentContainer : MonoBehaviour
{
	public static PermanentContainer instance;

	public void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}
}
