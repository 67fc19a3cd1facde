using System;
using UnityEngine;

/// <summary>
/// The game camera: it circles the ring's axis at the runner's angle, follows the runner's height
/// and frames it by a blend of two setups. Blends and smoothing run in real time, so the camera
/// keeps moving while the game is slowed or paused.
/// </summary>
public class CircleCamera : Singleton<CircleCamera, DestroyOnLoad>
{
    [Serializable]
    public class Setup
    {
        /// <summary>
        /// The two framings blended between.
        /// </summary>
        public CameraSetup[] camera = { new CameraSetup(), new CameraSetup() };

        /// <summary>
        /// The current blend from camera[0] (0) to camera[1] (1).
        /// </summary>
        public float blend;

        /// <summary>
        /// The blend that blend moves to.
        /// </summary>
        public float targetBlend;

        /// <summary>
        /// Seconds a full blend from 0 to 1 takes.
        /// </summary>
        public float blendDuration = 1f;
    }

    public Setup setup = new Setup();

    /// <summary>
    /// While set, the camera stops following the runner around the ring and a horizontal drag
    /// turns it instead.
    /// </summary>
    public bool dragCamera;

    /// <summary>
    /// Set while the tutorial has put its own framings into setup.
    /// </summary>
    public bool setBytutorial;

    /// <summary>
    /// While set, the camera eases to the runner's angle; otherwise it stays where it is around
    /// the ring.
    /// </summary>
    public bool angleLerping = true;

    /// <summary>
    /// The height the camera heads for: the runner's.
    /// </summary>
    public float newtarget;

    /// <summary>
    /// The height the camera follows now, easing towards newtarget.
    /// </summary>
    public float currenttarget;

    public float heightSmoothing = 3f;
    public float angleSmoothing = 5f;

    /// <summary>
    /// Degrees turned per pixel of drag.
    /// </summary>
    public float dragSpeed = 0.2f;

    private float angle;
    private bool dragging;
    private float lastPointerX;
    private Camera cam;

    private void Start()
    {
        cam = GetComponent<Camera>();
        ForceCameraUpdate();
    }

    private void LateUpdate()
    {
        float deltaTime = Time.unscaledDeltaTime;
        if (setup.blendDuration > 0f)
        {
            setup.blend = Mathf.MoveTowards(setup.blend, setup.targetBlend, deltaTime / setup.blendDuration);
        }
        else
        {
            setup.blend = setup.targetBlend;
        }

        var target = followed();
        if (target != null)
        {
            newtarget = target.position.y;
        }
        currenttarget = Mathf.Lerp(currenttarget, newtarget, Mathf.Clamp01(deltaTime * heightSmoothing));

        if (dragCamera)
        {
            drag();
        }
        else
        {
            dragging = false;
            if (angleLerping && target != null)
            {
                angle = Mathf.LerpAngle(angle, CollisionResolver.getPositionAngle(target.position), Mathf.Clamp01(deltaTime * angleSmoothing));
            }
        }

        apply();
    }

    /// <summary>
    /// Puts the camera on the runner's angle and height at once, with the current blend.
    /// </summary>
    public void ForceCameraUpdate()
    {
        var target = followed();
        if (target != null)
        {
            angle = CollisionResolver.getPositionAngle(target.position);
            newtarget = target.position.y;
        }
        currenttarget = newtarget;
        apply();
    }

    private Transform followed()
    {
        return Level.Exists ? Level.Instance.playerTr : null;
    }

    private void drag()
    {
        if (Input.GetMouseButton(0))
        {
            float x = Input.mousePosition.x;
            if (dragging)
            {
                angle += (x - lastPointerX) * dragSpeed;
            }
            lastPointerX = x;
            dragging = true;
        }
        else
        {
            dragging = false;
        }
    }

    private void apply()
    {
        var framing = CameraSetup.Lerp(setup.camera[0], setup.camera[1], setup.blend);
        float at = (angle + framing.angleOffset) * Mathf.Deg2Rad;
        var direction = new Vector3(Mathf.Cos(at), 0f, Mathf.Sin(at));
        float radius = Level.Exists ? Level.Instance.radius : 0f;
        transform.position = direction * framing.distance + Vector3.up * (currenttarget + framing.height);
        transform.LookAt(direction * radius + Vector3.up * (currenttarget + framing.lookHeight));
        if (cam != null)
        {
            cam.fieldOfView = framing.fieldOfView;
        }
    }
}
