/*
 * Loads the persistent scene additively, skipping it when PermanentContainer.instance already
 * exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PermanentLoader : MonoBehaviour 
{
	public string sceneName = "permanent";
	// Use this for initialization
	public void Awake()
	{
		if (PermanentContainer.instance == null) {
			SceneManager.LoadScene (sceneName, LoadSceneMode.Additive);
		}
	}
}
