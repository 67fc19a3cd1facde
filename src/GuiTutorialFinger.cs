/*
 * Plays a tutorial hint in which a finger image fades in and then traces a gesture encoded as a
 * number. showGesture resets state, splits the number into digits and fades the finger in. After a
 * short real-time delay, moveGesture moves the finger one leg per digit, each leg's completion
 * callback starting the next. The last leg calls slowHide, which releases the user gesture block.
 * The animations use real time so they keep running while TimeScaler slows the game, and resetTime
 * restores game time once a Newgesture event arrives.
 */
using System;
using Beldera;
using UnityEngine;
using UnityEngine.EventSystems;
using AdvancedInspector;
using Facebook.MiniJSON;
				using TMPro;
using ValueAnimator;

public class GuiTutorialFinger : Singleton<GuiTutorialFinger> {
    private ValAnimator anim;
    public SVGImporter.SVGImage finger;
    public Gesturator.GesturatorTutorialRoot gesture;
    public RectTransform canvas;
    [NonSerialized]
    public bool originalGesturator = false;
    public int testGesture;
    public float testTime;
    /// <summary>
    /// Indexed by the digit count minus one, so with the defaults a one-digit gesture's leg is 2.25
    /// big point radii long and a two-digit gesture's first leg is 2.1.
    /// </summary>
    public float[] firstRadiusMultiplier = new[] { 2.25f, 2.1f };
    public float secondRadiusMultiplier = 1.5f;
    private int[] gestureParts;
    private int phase;
    private float partSpeed;
    public bool interuptable = true;
    public int waitingGesture = -1;
    /// <summary>
    /// Fractions of the canvas size: on a 1000 by 800 canvas the default (0, 0.2) places the finger
    /// at anchored position (0, 160).
    /// </summary>
    public Vector2 startPosition = new Vector2(0, 0.2f);

    void Start() {
        anim = ValAnimator.GetById("tutorial");
        interuptable = true;
        // The finger stays hidden until showGesture activates it.
        finger.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs on the Newgesture event and unsubscribes itself, so it restores game time once per
    /// subscription.
    /// </summary>
    private void resetTime() {
        TimeScaler.resetToGameTime();
        if (LevelOperations.Exists) {
            LevelOperations.Unsubscribe(typeof(Newgesture), resetTime);
        }
    }
    [Inspect]
    public void test() {
        Debug.Log("result is" + Quaternion.Euler(0, 0, 90) * new Vector2(1, 0));
        Debug.Log("result is" + Quaternion.Euler(0, 0, 45) * new Vector2(1, 0));
        showGesture(testGesture, testTime, true, 0, interuptable);
    }

    [Inspect]
    public void disable() {
        // Clears the tutorial block on the user gesturator and resets both animators, so an
        // interrupted sequence does not keep moving the finger.
        if (Level.Exists && Gesturator.GesturatorRoot.userGesturator != null) {
            Gesturator.GesturatorRoot.userGesturator.gestBlockedByTutorial = false;
        }
        interuptable = true;
        gesture.gestEnabled = false;
        gesture.setHiddenImmediate();
        gesture.phase = Gesturator.GestPhase.END;
        anim.resetAll();
        gesture.gAnimator.resetAll();
        finger.color = new Color(1, 1, 1, 0);
        finger.gameObject.SetActive(false);
    }

    protected virtual void updateGestureAllow(int count) {
    }

    public void showGesture(int gestureInt, float time, bool strict = true, float slowTime = 0, bool interuptable = true) {
        this.interuptable = interuptable;
        if (Level.Exists) {
            Gesturator.GesturatorRoot.userGesturator.gestBlockedByTutorial = !interuptable;
        }
        if (LevelOperations.Exists) {
            LevelOperations.Instance.subscribe<Newgesture>(resetTime);
        }
        if (TimeScaler.Exists) {
            TimeScaler.Instance.setTime(slowTime, -1);
        }
        // Only strict calls record the gesture that showGestureAgain replays.
        if (strict) {
            waitingGesture = gestureInt;
        }
        anim.resetAll();
        gestureParts = CaMath.intToDigits(gestureInt);
        phase = 0;
        // A non-positive time falls back to testTime, and the value is kept for replays.
        partSpeed = (time > 0) ? time : testTime;
        finger.gameObject.SetActive(true);
        finger.rectTransform.anchoredPosition = new Vector2(startPosition.x * canvas.rect.width, startPosition.y * canvas.rect.height);
        anim.addAnimation(finger.transform, new SvgColor(new Color(1, 1, 1, 1)), 0.3f, null, 0, null, TimeType.RealTime);
        enableGesture();
        // The 0.2 second real-time delay lets the 0.3 second fade-in mostly finish before the
        // first leg starts.
        Invoker.InvokeDelayed(moveGesture, 0.2f, TimeType.RealTime);
    }


    public void showGestureAgain(float after) {
        Invoker.InvokeDelayed(showGestureAgain, after, TimeType.RealTime);
    }

    /// <summary>
    /// Does nothing until a strict showGesture has set waitingGesture, and it replays with the last
    /// leg speed.
    /// </summary>
    public void showGestureAgain() {
        if (waitingGesture >= 0) {
            showGesture(waitingGesture, partSpeed, true, 0, true);
        }
    }

    public void moveGesture() {
        if (phase >= gestureParts.Length) {
            return;
        }
        Vector3 pos = finger.transform.position;
        // Without a user gesturator the direction is -1, which mirrors every rotation below.
        int direction = Gesturator.GesturatorRoot.userGesturator!=null?Gesturator.GesturatorRoot.userGesturator.direction:-1;
        // A leading zero digit keeps the first leg at the current position.
        if (phase == 0 && gestureParts[0] == 0) {
            pos += Vector3.zero;
        }
        else if (phase == 0) {
            // Each digit step turns the offset by 45 degrees: with first digit 3 and direction 1
            // the angle is 360*2/8+90 = 180, so the finger moves left.
            pos += Quaternion.Euler(0, 0, direction * 360f * (gestureParts[0] - 1) / 8 + 90) * new Vector3(firstRadiusMultiplier[gestureParts.Length - 1] * gesture.bigPointRadius, 0, 0);
        }
        else {
            // The second leg turns from the first leg's angle: digits 3 then 5 with direction 1
            // give 180-45+180 = 315 degrees, 1.5 big point radii from the first leg's end.
            pos += Quaternion.Euler(0, 0, direction * 360f * (gestureParts[0] - 1) / 8 + 90 - direction * 45 + direction * 360f * (gestureParts[1] - 1) / 8) * new Vector3(secondRadiusMultiplier * gesture.bigPointRadius, 0, 0);
        }

        phase++;

        // Intermediate legs chain back into moveGesture, and the final leg ends in slowHide.
        if (phase < gestureParts.Length) {
            anim.addAnimation(finger.transform, new Position(pos), partSpeed, moveGesture, 1, null, TimeType.RealTime);
        }
        else {
            anim.addAnimation(finger.transform, new Position(pos), partSpeed, slowHide, 1, null, TimeType.RealTime);
        }
    }

    /// <summary>
    /// Leaves the finger active at alpha 0.1 and frees user gestures again.
    /// </summary>
    private void slowHide() {
        if (Gesturator.GesturatorRoot.userGesturator != null) {
            Gesturator.GesturatorRoot.userGesturator.gestBlockedByTutorial = false;
        }
        interuptable = true;
        anim.addAnimation(finger.transform, new SvgColor(new Color(1, 1, 1, 0.1f)), 3, null, 0, null, TimeType.RealTime);
    }

    private void enableGesture() {
        gesture.gestEnabled = true;
    }


}
