/*
 * Plays a trick demonstration: it moves the character into a preview rig, raises a terrain of
 * cubes, triggers the trick's animator state, and ends the run when the character passes
 * previewEndZ. A request made while a preview runs is kept as a single waiting preview, and a
 * different trick triggers HideFast, which slides the scene away and then starts the waiting one.
 * Terrain is raised and lowered one cube at a time through InvokeRepeating. actionAfterTerrainShow
 * and actionAfterTerrainHide chain the next step once the cube lists empty. getTerrainFromString
 * turns a terrain condition string into cube positions.
 */
#pragma warning disable CS0618 // Typ nebo člen je zastaralý
using System;
using System.Collections.Generic;
using UnityEngine;
using ValueAnimator;
using Beldera.Terrain;
using UnityEngine.Events;

[RequireComponent (typeof(GameObjectInstanceManager))]
public class TrickPreview : MonoBehaviour
{
	public float previewEndZ = 6;
	public PreviewStartEvent onPreviewStart = new PreviewStartEvent();
	public UnityEvent onPreviewEnd = new UnityEvent();

	public RuntimeAnimatorController menuController, trickPreviewController;
	public Animator characterAnimator;
	public Transform menuPoint, previewStartPoint;
	public ValAnimator animator;
	public string fastPreviewChangeSound = "guiMove";

	public float cubeAnimationDuration = 0.5f;
	public float pauseBetweenCubes = 0.1f;
	public float fastHideLength = 7, fastHideSpeed = 0.3f;

	[AdvancedInspector.Group ("Debug", Priority = -1)]
	public Vector2[] debugTerrain;
	[AdvancedInspector.Group ("Debug", Priority = -1)]
	public string debugTrickName;

	[AdvancedInspector.Inspect]
	[AdvancedInspector.Group ("Debug", Priority = -1)]
	public void debugShowPreview ()
	{
		previewTrick (debugTrickName, debugTerrain);
	}

	[AdvancedInspector.Inspect]
	[AdvancedInspector.Group ("Debug", Priority = -1)]
	public void debugShowTerrain ()
	{
		buildTerrain (debugTerrain);
	}

	bool terrainSpawned = false;
	Vector2[] actualTerrain;
	GameObjectInstanceManager cubesManager;
	Transform characterTransform;
	List<GameObject> usedCubes = new List<GameObject> ();
	List<GameObject> cubesToShow = new List<GameObject> ();

	public enum State { MenuMode, PreviewMode}

	State state = State.MenuMode;
	Vector3 initPosition;
	/// <summary>
	/// Holds the last enabled instance for global access; OnEnable overwrites it.
	/// </summary>
	static TrickPreview _instance;
	public static TrickPreview instance { get { return _instance; } }

	// Use this for initialization
	void OnEnable ()
	{
		cubesManager = GetComponent<GameObjectInstanceManager> ();
		characterTransform = characterAnimator.gameObject.transform;
		_instance = this;
	}

	void Start ()
	{
		initPosition = transform.position;
	}

	// Update is called once per frame
	void Update ()
	{
		// Switching back to menu mode cancels a running preview without firing onPreviewEnd.
		if (inPreview && state == State.MenuMode) {
			inPreview = false;
		}

		if (inPreview) {
			Vector3 charPosition = characterTransform.localPosition;
			// Once the character's local z passes previewEndZ, the preview ends, the terrain is
			// hidden and any waiting request starts.
			if (charPosition.z > previewEndZ) {
				inPreview = false;
				onPreviewEnd.Invoke ();
				hideTerrain ();
				if (!waitingPreview.Equals (string.Empty)) {
					previewTrick (waitingPreview, waitingTerrain);
					waitingPreview = string.Empty;
					waitingTerrain = null;
				}
			}
		}

		// Feeds the character's z to the animator's position parameter while previewing.
		if(inPreview) characterAnimator.SetFloat ("position", characterTransform.localPosition.z);
	}

	/// <summary>
	/// Only the latest waiting request is kept; an empty name means nothing waits.
	/// </summary>
	string waitingPreview = string.Empty;
	Vector2[] waitingTerrain;
	bool inPreview = false;
	string actualName;
	float cubeAnimationDurationCache;

	public void previewTrick (string name)
	{
		previewTrick (name, new Vector2[0]);
	}

	public void previewTrick (string name, Vector2 [] terrain)
	{
		// While a preview runs, the request replaces any waiting one: the same trick waits for the
		// current run to end, while a different trick cuts it short through HideFast.
		if (inPreview) {
			waitingPreview = name;
			waitingTerrain = terrain;
			if (!actualName.Equals (name)) {
				HideFast ();
			}
			return;
		}else{
			actualName = name;
		}

		onPreviewStart.Invoke (name);

		if (state != TrickPreview.State.PreviewMode) {
			prepareCharacterForPreview ();
		}
		
		// Stored rather than run, so the trick starts only after showCube has raised every cube.
		actionAfterTerrainShow = () => {
			characterAnimator.SetTrigger (name);
			inPreview = true;
			Vector2 p = GetPlayerStartHeight(terrain);
			// With a run-up terrain, whose leftmost column is at x <= -4, the character starts on
			// top of that column, otherwise at the rig origin. For heights [2,1,3] from
			// getTerrainFromString, the first column has one cube and its run-up reaches x = -5.5,
			// so the start height is 1.
			characterTransform.localPosition = (terrain.Length > 0 && p.x <= -4) ? new Vector3 (0, p.y, 0) : Vector3.zero;
			characterTransform.localRotation = Quaternion.identity;
		};
		buildTerrain (terrain);
	}

	/// <summary>
	/// Returns the leftmost x and one above the highest cube in that column, with y floored at 0;
	/// minX starts at 100, so an empty terrain yields (100, 0).
	/// </summary>
	private Vector2 GetPlayerStartHeight(Vector2[] terrain)
	{
		float minX = 100;
		
		foreach (var t in terrain) {
			minX = Mathf.Min(t.x, minX);
		}

		float y = 0;
		
		foreach (var t in terrain) {
			if (t.x == minX) {
				y = Mathf.Max(y, t.y + 1);
			}
		}

		return new Vector2(minX, y);
	}

	[AdvancedInspector.Inspect]
	public void prepareCharacterForPreview ()
	{
		characterAnimator.runtimeAnimatorController = trickPreviewController;
		characterTransform.SetParent (previewStartPoint);
		characterTransform.localPosition = Vector3.zero;
		characterTransform.localRotation = Quaternion.identity;
		state = State.PreviewMode;
	}

	[AdvancedInspector.Inspect]
	public void prepareCharacterForMenu ()
	{
		characterAnimator.runtimeAnimatorController = menuController;
		characterTransform.SetParent (menuPoint);
		characterTransform.localPosition = Vector3.zero;
		characterTransform.localRotation = Quaternion.identity;
		state = State.MenuMode;
	}

	public void HideFast ()
	{
		Singleton<SoundEffectPlayer, DontDestroyOnLoad>.Instance.play(fastPreviewChangeSound);

		// Slides the whole preview left by fastHideLength; when the slide is done, the used cubes
		// are dropped at once, the start position is restored and the character is parked at z =
		// 20 before the waiting preview starts.
		animator.addAnimation (transform, new Position (transform.position - transform.right * fastHideLength), fastHideSpeed, () => {
			inPreview = false;
			cubeAnimationDurationCache = cubeAnimationDuration;
			cubeAnimationDuration = 0;
			while (usedCubes.Count != 0) {
				usedCubes[0].SetActive (false);
				usedCubes.RemoveAt (0);
			}
			cubeAnimationDuration = cubeAnimationDurationCache;
			transform.position = initPosition;
			characterTransform.localPosition = new Vector3 (0, 0, 20);

			if (!waitingPreview.Equals (string.Empty)) {
				previewTrick (waitingPreview, waitingTerrain);
				waitingPreview = string.Empty;
				waitingTerrain = null;
			}

		}, 1, AnimatorCurve.SmoothestEaseInOut, TimeType.RealTime);
	}

	public void buildTerrain (Vector2 [] terrain)
	{
		// If cubes are already up, the rebuild is deferred until hideCube has lowered them all.
		if (terrainSpawned) {
			actionAfterTerrainHide = () => {
				buildTerrain (terrain);
			};
			hideTerrain ();
			return;
		}
		
		for (int i = 0;i < terrain.Length; i++) {
			Transform t = cubesManager.get ();
			// Cubes spawn 3 units below their target, and showCube raises each by 3.
			t.localPosition = new Vector3 (terrain [i].x, terrain [i].y - 3, 0);
			t.gameObject.SetActive (true);
			cubesToShow.Add (t.gameObject);
		}
		terrainSpawned = true;
		InvokeRepeating ("showCube", pauseBetweenCubes, pauseBetweenCubes);
	}

	Action actionAfterTerrainHide;
	Action actionAfterTerrainShow;

	[AdvancedInspector.Inspect]
	public void hideTerrain ()
	{
		// Cancelling first keeps only one repeating hideCube running if hideTerrain is called
		// twice.
		CancelInvoke ("hideCube");
		InvokeRepeating ("hideCube", pauseBetweenCubes, pauseBetweenCubes);
	}

	void hideCube ()
	{
		// Each tick lowers and then deactivates the oldest cube, so cubes leave in the order they
		// were raised.
		if (usedCubes.Count > 0) {
			GameObject cube = usedCubes [0];
			animator.addAnimation (usedCubes [0].transform, new Position (usedCubes [0].transform.position - Vector3.up * 3), cubeAnimationDuration, () => {
				cube.SetActive (false);
			}, 1, AnimatorCurve.SmoothestEaseInOut, TimeType.RealTime);
			usedCubes.RemoveAt (0);
		} else {
			// With no cubes left the repeat stops, the terrain counts as gone and the pending
			// after-hide action runs once.
			CancelInvoke ("hideCube");
			terrainSpawned = false;
			if(actionAfterTerrainHide != null){
				actionAfterTerrainHide ();
				actionAfterTerrainHide = null;
			}
		}
	}

	void showCube ()
	{
		if (cubesToShow.Count > 0) {
			GameObject cube = cubesToShow [0];

			animator.addAnimation (cubesToShow [0].transform, new LocalPostion (cubesToShow [0].transform.localPosition + Vector3.up * 3), cubeAnimationDuration, null, 0, AnimatorCurve.SmoothestEaseInOut, TimeType.RealTime);
			usedCubes.Add (cubesToShow [0]);
			cubesToShow.RemoveAt (0);
		} else {
			// With all cubes raised the repeat stops and the pending start action runs once; an
			// empty terrain reaches this on the first tick, so its trick starts after one pause.
			CancelInvoke ("showCube");
			terrainSpawned = true;
			if(actionAfterTerrainShow != null){
				actionAfterTerrainShow ();
				actionAfterTerrainShow = null;
			}
		}
	}

	/// <summary>
	/// Builds cube positions from a terrain condition string, one column per condition.
	/// </summary>
	public Vector2 [] getTerrainFromString (string terrain)
	{
		TerrainCondition [] conditions = TerrainMatcher.parseTerrain (terrain);
		List<Vector2> list = new List<Vector2> ();
		
		List<int> heights = new List<int> ();

		int i;

		for (i = 0; i < conditions.Length; i++) {
			// An Equals condition uses its threshold as the height, Greater adds one and any other
			// mode subtracts one.
			heights.Add(conditions [i].mode == ConditionMode.Equals ? conditions [i].treshold
				: conditions [i].mode == ConditionMode.Greater ? conditions [i].treshold + 1
				: conditions [i].treshold - 1);
		}

		// Shifts the heights so that the lowest column gets zero cubes.
		int mul = - Mathf.Min(heights.ToArray());

		// Centers the columns around x = 0: three columns give hook 1.5 and x positions -1.5, -0.5
		// and 0.5.
		float hook = (heights.Count) / 2f;

		for (int j = 0; j < heights.Count; j ++) {
			for (i = 0; i < heights[j] + mul; i ++) {
				list.Add (new Vector2 (j - hook, i));
				// The first column gets 4 more copies at k = 1..4 to the left, giving a run-up.
				if(j == 0) {
					for(int k = 1; k <= 4; k++) {
						list.Add (new Vector2 (j - hook - k, i));
					}
				}
			}
		}

		return list.ToArray ();
	}
}
#pragma warning restore CS0618 // Typ nebo člen je zastaralý
