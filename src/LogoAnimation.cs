/*
 * Slides a logo element between its original local position and a point 380 units above it with
 * SmoothDamp. The move starts after a delay taken from offset, so elements with different offsets
 * move in sequence; the immediate variants jump at once.
 */
using UnityEngine;
using ValueAnimator;
using UnityEngine.UI;

public class LogoAnimation : MonoBehaviour {
	public float colorSpeed = 1f;
	public float offset;
	public float smooth;
	private Vector3 target;
	private Vector3 vel;
	private Vector3 originalTarget;
	private Transform trans;
	private float timer;
	private float timer2;
	private float nextColorChange;
	private float opacityTarget;
	private Image image;
	private bool inited = false;
	bool fadingIn = true;
	public float tempTimer;
	void Start () {
		init();
	}

	void init() {
		// Runs once, from Start or whichever public method comes first, and places the element in
		// its hidden spot.
		if (!inited) {			
			inited = true;
		
			trans = transform;
			image = GetComponent<Image>();
		
			setOptarget();
			originalTarget = transform.localPosition;
			transform.localPosition = originalTarget + new Vector3(0f, 380f, 0f);
		}
	}

	void Update () {
		if(timer>tempTimer){
			if(transform.localPosition.y != target.y){
				trans.localPosition = Vector3.SmoothDamp(trans.localPosition, target, ref vel, smooth);
			}
		}
		timer += Time.deltaTime; 
	}

	public void setOptarget() {
		opacityTarget = Random.Range(200, 255);
		timer2 = 0;
		nextColorChange = Random.Range(0.8f, 3f);
	}

	public void fadeIn() {
		init();
		// Larger offsets come in later and leave earlier: offset 5 waits 0.25 s on fade-in and 0.5
		// s on fade-out.
		tempTimer=offset/20;
		target = originalTarget;
		timer=0;
		fadingIn = true;
	}

	public void fadeOut() {
		init();
		tempTimer=(15f-offset)/20;
		fadingIn = false;
		target = originalTarget + new Vector3(0f, 380f, 0f);
		timer=0;
	}
	public void hideImmediately(){
		init();
		target = originalTarget + new Vector3(0f, 380f, 0f);
		trans.localPosition = target;
	}
	public void showImmediately(){
		init();
		target = originalTarget;
		trans.localPosition = target;
	}
}
