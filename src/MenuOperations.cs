/*
 * Runs the main menu by mapping MenuOperation values to inspector-configured UnityEvents,
 * recording the current view name and back target, and playing UI animations forwards or
 * backwards. It also starts scene loads and calls methods on the current Android activity through
 * Unity's Java bridge. Start resets timing, locates the camera positioner, initializes the in-app
 * store and fires onGameStart. The object named "Menu canvas" with its Home children must be
 * active for the lookups here, and Update hides "no backup message" every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using Levels;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using AdvancedInspector;

[ExecuteInEditMode]
public class MenuOperations : MonoBehaviour
{
	/// <summary>
	/// Picked in the inspector and applied by the setToState button.
	/// </summary>
	[Inspect, Group("State selector")]
	public MenuOperation state;
	
	[Serializable]
	public class Operation
	{
		public MenuOperation name;
		public UnityEvent actions;

		public override string ToString()
		{
			return name.ToString();
		}
	}
	
	
	/// <summary>
	/// Searched in order; only the first entry with a matching name runs.
	/// </summary>
	public Operation[] operations;
	public GameObject levelSelect;
	public GameObject about;
	public GameObject home;
	public MenuCameraPositioner cameraPositioner;
	public string viewName = "home";
	public MenuOperation backOperation = MenuOperation.HomeShow;
	public Image fillProgress;
	
	
	[Inspect, Group("State selector")]
	public void setToState()
	{
		InvokeOperation( state );
	}
	
	public void InvokeOperation(MenuOperation operation)
	{
		Debug.Log("dbg----MenuOperations-InvokeOperation");
		for (int i = 0; i < operations.Length; i++)
		{
			if (operations[i].name.Equals(operation))
			{
				Debug.Log("dbg-------------"+operations[i].name.Equals(operation));
				// Outside play mode, listeners set to run only at runtime would not fire, so every
				// persistent listener is switched to EditorAndRuntime first.
				if (!Application.isPlaying)
                   for (int p = 0; p < operations[i].actions.GetPersistentEventCount(); p++)
                      operations[i].actions.SetPersistentListenerState(p, UnityEventCallState.EditorAndRuntime);

				operations[i].actions.Invoke();

				return;
			}
		}

		// A value with no entry only logs an error; nothing is invoked.
		Debug.LogErrorFormat("Operation with name {0} not found", operation);
	}

	public void InvokeOperation(string operation)
	{
		// Enum.Parse is case-sensitive and throws if the string names no MenuOperation member.
		InvokeOperation((MenuOperation)Enum.Parse(typeof(MenuOperation), operation));
	}
	
	public UnityEvent onGameStart = new UnityEvent();

	private  void Start()
    {
		Debug.Log("dbg-----MenuOperations------Start--");

		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject up = jc.GetStatic<AndroidJavaObject>("currentActivity");
		up.Call<string>("showBanner",0);


		Time.timeScale = 1;
		// A 0.066 second step gives roughly 15 physics updates per second (1 / 0.066 ≈ 15.2).
		Time.fixedDeltaTime = 0.066f;

		cameraPositioner = FindObjectOfType<MenuCameraPositioner>();
		Beldera.InApp.IAPStoreManager.Instance.Initialize();
		onGameStart.Invoke();

		foreach (Transform child in GameObject.Find("Menu canvas").transform.Find("Home").transform)
		{
			Debug.Log("dbg----1111111111------" + child.name);
		}

		// GameObject.Find skips inactive objects, so this throws if "Menu canvas" is inactive or
		// missing.
		GameObject.Find("Menu canvas").transform.Find("Home").Find("menu canvas").gameObject.SetActive(false);

	}

	public void play()
	{
		Debug.Log("dbg-----MenuOperations------play--");

		 WaitForSecondsDo(2f);

		SceneManager.LoadScene( "game" );

		Debug.Log("dbg-------Loading complete");
	}

	public void playScene(string name)
	{
		Debug.Log("dbg---进入游戏--playScene-");
		Debug.Log("dbg-----MenuOperations------playScene--");

		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject up = jc.GetStatic<AndroidJavaObject>("currentActivity");
		up.Call<string>("showChap",0);

		// The loader receives the progress image before loadLevel starts.
		LevelLoader.Instance.fillProgress = fillProgress;
		LevelLoader.Instance.loadLevel(name);
	}

	public void SetViewName(string name)
	{
		// Only "tricks" and "home" trigger the showChap call; any other name is just stored.
		if (name == "tricks")
		{
			GameObject.Find("Menu canvas").transform.Find("Home").Find("no backup message").gameObject.SetActive(false);
			Debug.Log("dbg---技能树--tricks-");
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject up = jc.GetStatic<AndroidJavaObject>("currentActivity");
			up.Call<string>("showChap", 0);
		}

		if (name == "home")
		{
			Debug.Log("dbg---首页--tricks-");
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject up = jc.GetStatic<AndroidJavaObject>("currentActivity");
			up.Call<string>("showChap", 0);
		}
		Debug.Log("dbg-----MenuOperations------SetViewName--"+name);

		viewName = name;
	}

	public void SetBackOperation(string operation)
	{
		Debug.Log("dbg-----MenuOperations------SetBackOperation--" + operation);
		backOperation = (MenuOperation)Enum.Parse(typeof(MenuOperation), operation);
	}

	/// <summary>
	/// Restarts the clip from time 0 only when it is not already playing forward, or when force is
	/// set; a clip reversed by playAnimReversed (speed -1) therefore restarts forward.
	/// </summary>
	public void playAnim(Animation anim, bool force = false)
	{
		if (anim == null)
			return;

		Debug.Log("dbg-----MenuOperations------playAnim--" + anim.clip.name);
		string name = anim.clip.name;
		if (anim[name].speed != 1 || force )
		{
			anim[name].speed = 1;
			anim[name].time = 0;
			anim.Play( name );
		}

	}

	public void playAnimForce( Animation anim )
	{
		Debug.Log("dbg-----MenuOperations------playAnimForce--" + anim.clip.name);
		playAnim( anim, true );
	}

	public void playAnimReversed(Animation anim)
	{
		Debug.Log("dbg-----MenuOperations------playAnimReversed--" + anim.clip.name);
		string name = anim.clip.name;
		// Starting at the clip length with speed -1 plays it back to 0; a clip already reversed is
		// left running.
		if (anim[name].speed != -1)
		{
			anim[name].speed = -1;
			anim[name].time = anim[name].length;
			anim.Play( name );
		}
	}

	public void playAnim(Animation anim, string animName,float speed)
	{
		Debug.Log("dbg-----MenuOperations------playAnim--" + animName);
		anim[animName].speed = speed;
		// The start point follows the direction: speed 2 starts at 0, speed -0.5 starts at the
		// clip's end.
		anim[animName].time = speed >= 0.0f ? 0.0f : anim[animName].length;
		anim.Play( animName );
	}

	public void disableAll()
	{
		Debug.Log("dbg-----MenuOperations------disableAll--");
		// home is left as it is; only about and levelSelect are hidden.
		about.SetActive( false );
		levelSelect.SetActive( false );
	}
	
	IEnumerator WaitForSecondsDo(float secToWait) {
		yield return new WaitForSeconds(secToWait);
	}


    public void Update()
    {
		// Runs every frame, so anything that shows this message is undone by the next frame.
		GameObject.Find("Menu canvas").transform.Find("Home").Find("no backup message").gameObject.SetActive(false);
	}
	
}
