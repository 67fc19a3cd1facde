/*
 * Runs the logo intro and outro. Child LogoAnimation elements slide in or out, runText slides by
 * animOffset, and tetBackground fades between tetColor and its transparent version through the
 * ValAnimator. initState picks the pose Start applies and whether a fade begins at once.
 */
using UnityEngine;
using UnityEngine.UI;
using ValueAnimator;
using AdvancedInspector;

public class LogoAnimationManager : MonoBehaviour {
	public Vector3 animOffset = new Vector3(-100,0,0);
	public Color tetColor = Color.white;
	
	public enum State {
		hidden,
		showed,
		fadeIn,
		fadeOut
	};
	public State initState = State.hidden;

	public RectTransform runText;

	public Graphic tetBackground;

	//文字动画的时间
	public float runAnimTime;
	//文字动画的延时
	public float runAnimDelay;

	public float tetColorTime;
	public float tetColorDelay;

	private LogoAnimation[] la;
	void Start () {
        //当关卡主界面出现或者退出关卡时调用
        Debug.Log("dbg------LogoAnimationManager------");
		la = GetComponentsInChildren<LogoAnimation>();
		defPosition = runText.transform.localPosition;
		if (initState == State.hidden || initState == State.fadeIn) {
			tetBackground.color = new Color(tetColor.r, tetColor.g, tetColor.b, 0f);
			runText.localPosition = defPosition + animOffset;
			foreach (LogoAnimation item in la) {
				item.hideImmediately();
			}
			if (initState == State.fadeIn) {
				fadeIn();
				// Returns early so the object stays active for fadeIn; hidden and showed deactivate
				// it.
				return;
			}
		} else {
			tetBackground.color = tetColor;
			foreach (LogoAnimation item in la) {
				item.showImmediately();
			}
			if (initState == State.fadeOut) {
				fadeOut();
				return;
			}
		}
		gameObject.SetActive(false);
	}
	
	public ValAnimator animator;
	//当关卡主界面出现时调用
    [Inspect]
	public void fadeIn () {
        GameObject.Find("Menu canvas").transform.Find("Home").Find("no backup message").gameObject.SetActive(false);
        if (!enabled)
			return;
		// Invoke finds these by method name, so renaming startFadeWhite or startRunAnimationShow
		// silently drops the delayed steps.
		Invoke("startFadeWhite", tetColorDelay);
		Invoke("startRunAnimationShow", runAnimDelay);
		foreach (LogoAnimation item in la) {
			item.fadeIn();
		}
	}

	void startFadeWhite() {
		animator.addAnimation(tetBackground.transform, new GraphicColor(tetColor), tetColorTime);
	}
	void startRunAnimationShow() {
		animator.addAnimation(runText, new LocalPostion(defPosition), runAnimTime);
	}

	void startRunAnimationHide() {
		animator.addAnimation(runText, new LocalPostion(defPosition + animOffset), runAnimTime);
		// The background fades in 0.3 of runAnimTime: with 1 s, the text slides for 1 s while the
		// colour is gone after 0.3 s.
		animator.addAnimation(tetBackground.transform, new GraphicColor(new Color(tetColor.r, tetColor.g, tetColor.b, 0)), runAnimTime*0.3f);
	}
	//当退出游戏关卡时调用
    [Inspect]
	public void fadeOut () {
		if(!enabled)
			return;
		if (!gameObject.activeSelf) {
			// Start deactivates the object in the hidden and showed states, so it is reactivated
			// here before animating out.
			gameObject.SetActive(true);
		}

		// Cancels fade-in steps still waiting on their delays so they cannot slide the label back
		// in during the outro.
		CancelInvoke();
		startRunAnimationHide();
		foreach (LogoAnimation item in la) {
			item.fadeOut();
		}
	}

	Vector3 defPosition;
}
