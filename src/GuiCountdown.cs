/*
 * Runs a visible countdown in unscaled time. startCountdown sets the number, label text and
 * callback; Update then ticks down, shows the rounded-up count through the TextEffect and grows
 * the label toward full size. At zero it clears both texts, stops and runs the callback. Cancel
 * and finish restart with zero, which ends on the next Update without a callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class GuiCountdown : MonoBehaviour {

    public TextEffect animator;
    public int count;
    public float floatCount;
    public Text text;

    bool started = false;
    System.Action callback;
    int from;

	// Use this for initialization
	void Start () {
		
	}

    public void startCountdown(int count, string text, Action callback)
    {
        this.callback = callback;
        floatCount = count;
        this.count = count;
        from = count;
        started = true;
        this.text.text = text;
    }

    public void cancelCountdown()
    {
        startCountdown(0, " ", null);
    }

    public  void finishCountdown()
    {
        Action toCall = callback;
        // The callback is taken before this restart clears it, so finishing runs it exactly once.
        startCountdown(0, " ", null);
        if (toCall != null)
            toCall();
    }

    // Update is called once per frame
    void Update () {
        if (started)
        {
               
            floatCount -= Time.unscaledDeltaTime;
            // Ceiling shows 3 while 2.4 s remain, so 0 appears only once time has run out.
            count = Mathf.CeilToInt(floatCount);
            animator.setText("" + count);
            if (count <= 0)
            {
                animator.setText(" ");
                started = false;
                // Cleared before the call, so a countdown that the callback starts keeps its text.
                text.text = " ";
                if (callback != null)
                    callback();
            }

            if (from != 0)
            {
                // Scale runs from 0.7 at the start to 1 at zero: from 3 with 1.5 left gives 1 -
                // 0.5 * 0.3 = 0.85. A zero start is skipped to avoid dividing by it.
                float s = 1 - ((floatCount / from) * 0.3f);
                text.transform.localScale = new Vector3(s, s, s);
            }


        }

	}
}
