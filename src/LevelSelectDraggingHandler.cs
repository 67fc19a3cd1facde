/*
 * Marks LevelSelect as dragging during a drag. On release, a strong leftward swipe shows the next
 * level and a strong rightward one the previous.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LevelSelectDraggingHandler : MonoBehaviour, IBeginDragHandler, IEndDragHandler {

	LevelSelect ls;

	public Vector2 start;
	public Vector2 end;
	public Vector2 direction;
	private float startTime;
	private float deltaTime;

	void Start () {
		ls = FindObjectOfType<LevelSelect>();
	}

	public void OnBeginDrag(PointerEventData data) {
		Debug.Log("Started dragging " + name + "!");
		ls.dragging = true;
		start = data.position;
		startTime = Time.timeSinceLevelLoad;
	}
	
	public void OnEndDrag(PointerEventData data) {
		Debug.Log("Stopped dragging " + name + "!");
		ls.dragging = false;
		end = data.position;
		resolveDirection();
		// Only a clamped value equals exactly -1 or 1, so weaker swipes change nothing.
		if (direction.x == -1){
		  ls.showNext();
		}else if (direction.x == 1){
	      ls.showPrev();
		}
	}

	//根据滑动方向计算方向向量
	public Vector2 resolveDirection() {
		// Drags of a third of a second or more get factor 1, so a half-width drag gives 2 × 0.5 =
		// 1. A quarter-width drag in a sixth of a second gives 2 / 0.5 × 0.25 = 1.
		deltaTime = Mathf.Clamp01((Time.timeSinceLevelLoad -startTime) * 3f);
		direction = end - start;
		// Clamping is neccessary for lowering or ambient units on axe if the user drags only in the other axe.
		direction.x = Mathf.Clamp(2f / deltaTime * direction.x / Screen.width, -1, 1);
		direction.y = Mathf.Clamp(2f / deltaTime * direction.y / Screen.height, -1, 1);
		return direction;
	}

	void Update () {
	}
}
