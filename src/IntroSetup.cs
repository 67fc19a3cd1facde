/*
 * Runs the opening of the tutorial: it swaps intro camera setups into the camera's two blend
 * slots, feeds scripted intro cubes to the terrain and waits for one swipe gesture. StartTutorial
 * must run first, because it caches the camera, the message text and the original setups that the
 * later methods use. Three delayed calls then run on a fixed timeline: show the hint, blend the
 * camera back, then restore the remaining originals. CheckGesture ends the intro when the expected
 * gesture arrives and unsubscribes itself, so it acts only once.
 */
using System;
using UnityEngine;

[Serializable]
public class IntroSetup
{
    public PrescriptedStrategy introCubes;

    public CameraSetup introCamera;
    public CameraSetup initIntroCamera;
    /// <summary>
    /// Camera slot contents from before the intro, put back by BlendCameraBack and
    /// ResetCameraSetup.
    /// </summary>
    private CameraSetup originalSetup;
    private CameraSetup originalSetup2;

    public string runText = "Swipe to run";

    /// <summary>
    /// Gesture id that the finger hint shows and that CheckGesture compares against to end the
    /// intro.
    /// </summary>
    public int gesture = 3;

    public float showHintDelay = 0.5f;

    public float cameraBlendDuration1 = 5;

    public float cameraBlendDuration2 = 3;

    public float cameraBlendStart = 1;

    private float originalBlendDuration;

    private CircleCamera camera;

    private GuiUpdatableText visualMessage;

    private TutorialManager tutorial;

    public bool introActive;

    private PrescriptedStrategyCombinator strategyCombinator;

    public PrescriptedStrategyCombinator combinator
    {
        get { return strategyCombinator; }
    }

    public void StartTutorial(TutorialManager tutorial)
    {
        introActive = true;
        this.tutorial = tutorial;
        camera = CircleCamera.Instance;
        // Both original slot setups are saved before being overwritten, so the later timed
        // callbacks can restore them.
        originalSetup = camera.setup.camera[0];
        originalSetup2 = camera.setup.camera[1];
        camera.setup.camera[0] = initIntroCamera;
        camera.setup.camera[1] = introCamera;
        // Starting at blend 0 with target 1 makes the camera move from the init view to the intro
        // view over cameraBlendDuration1.
        camera.setup.targetBlend = 1;
        camera.setup.blend = 0;
        var pos = camera.transform.position;
        pos.y = 0;
        camera.transform.position = pos;
        camera.newtarget = 0;
        camera.currenttarget = 0;
        originalBlendDuration = camera.setup.blendDuration;
        camera.setup.blendDuration = cameraBlendDuration1;
        camera.setBytutorial = true;
        camera.angleLerping = false;
        visualMessage = GuiUpdatableText.getById("universal");
        Invoker.InvokeDelayed(InitGestureShow, showHintDelay);
        // With the defaults, the blend back starts at 5 + 1 = 6 s and the final reset runs at 6 +
        // 3 = 9 s. Slot 1 keeps the intro view until the blend back has had its full duration.
        Invoker.InvokeDelayed(BlendCameraBack, cameraBlendDuration1 + cameraBlendStart);
        Invoker.InvokeDelayed(ResetCameraSetup, cameraBlendDuration1 + cameraBlendStart + cameraBlendDuration2);

        // The combinator begins with only the intro cubes; CheckGesture appends the tutorial cubes
        // after them.
        strategyCombinator = PrescriptedStrategyCombinator.CreateInstance<PrescriptedStrategyCombinator>();
        strategyCombinator.AddStategy(introCubes);
        Level.Instance.terrain.strategy = strategyCombinator;
        

        LevelOperations.Instance.subscribe<Newgesture>(CheckGesture);
        camera.ForceCameraUpdate();
        tutorial.trickManager.enabled = false;
    }

    private void CheckGesture(Newgesture data)
    {
        if (data.gesture == gesture)
        {
            introActive = false;
            // Tutorial cubes are queued after the intro cubes only once the correct gesture is
            // seen, so the level stays on the scripted intro until then.
            strategyCombinator.AddStategy(tutorial.cubesInTutorial);
            camera.angleLerping = true;
            visualMessage.hideTextWithVisual();

            LevelOperations.Unsubscribe<Newgesture>(CheckGesture);
        }
    }

    public void InitGestureShow()
    {
        visualMessage.showText(runText, MessagePriority.Overwrite);
        GuiTutorialFinger.Instance.showGesture(gesture, 0.2f);
    }

    public void BlendCameraBack()
    {
        camera.setup.blendDuration = cameraBlendDuration2;
        camera.setup.camera[0] = originalSetup;
        // Slot 0 gets its original setup back and the blend target returns to 0, so the camera
        // eases toward that slot over cameraBlendDuration2.
        camera.setup.targetBlend = 0;
    }

    public void ResetCameraSetup()
    {
        camera.setup.camera[1] = originalSetup2;
        camera.setup.blendDuration = originalBlendDuration;
    }
}
