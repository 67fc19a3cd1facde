/*
 * Drives the menu background material. _WhiteAmount eases from 0 toward 1 after Start, and _Color1
 * and _Color2 move toward targets set by setColor1, setColor2 or resetBackground.
 */
using UnityEngine;

public class MenuBackground : MonoBehaviour {
	public float colorSpeed = 1;

	public Material backMat;
	public float smoothAmount;
	public Color originalColor1;
	public Color originalColor2;

	public Color targetColor1;
	public Color targetColor2;
	private float vel;

	void Start () {
        backMat.SetFloat("_WhiteAmount",0);
		backMat.SetColor("_Color1", originalColor1);
		backMat.SetColor("_Color2", originalColor2);
		targetColor1 = originalColor1;
		targetColor2 = originalColor2;
	}

	bool changed;

	void Update () {
		backMat.SetFloat("_WhiteAmount", Mathf.SmoothDamp(backMat.GetFloat("_WhiteAmount"), 1, ref vel, smoothAmount));
		if (changed) {
			// Each frame closes colorSpeed × deltaTime of the remaining gap, so movement slows
			// near the target. changed clears once both colours compare equal to their targets.
			backMat.SetColor("_Color1", Color.Lerp(backMat.GetColor("_Color1"), targetColor1, colorSpeed * Time.deltaTime));
			backMat.SetColor("_Color2", Color.Lerp(backMat.GetColor("_Color2"), targetColor2, colorSpeed * Time.deltaTime));
			 if (backMat.GetColor("_Color1") == targetColor1 && backMat.GetColor("_Color2") == targetColor2) {
				changed = false;
			}
		}
	}

	public void setColor1(Color c) {
		targetColor1 = c;
		changed = true;
	}
	public void setColor2(Color c) {
		targetColor2 = c;
		changed = true;
	}
	public void resetBackground() {
		targetColor1 = originalColor1;
		targetColor2 = originalColor2;
		Debug.Break();
		changed = true;
	}
}
