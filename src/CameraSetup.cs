using System;

/// <summary>
/// One framing of the ring camera, relative to the runner's place on the ring.
/// </summary>
[Serializable]
public class CameraSetup
{
    /// <summary>
    /// Distance of the camera from the ring's axis.
    /// </summary>
    public float distance = 12f;

    /// <summary>
    /// Height of the camera above the followed height.
    /// </summary>
    public float height = 3f;

    /// <summary>
    /// Height above the followed height of the point on the ring the camera looks at.
    /// </summary>
    public float lookHeight = 1f;

    /// <summary>
    /// Degrees around the ring from the runner's angle to the camera's.
    /// </summary>
    public float angleOffset;

    public float fieldOfView = 60f;

    /// <summary>
    /// The framing blend of the way from a to b.
    /// </summary>
    public static CameraSetup Lerp(CameraSetup a, CameraSetup b, float blend)
    {
        return new CameraSetup
        {
            distance = UnityEngine.Mathf.Lerp(a.distance, b.distance, blend),
            height = UnityEngine.Mathf.Lerp(a.height, b.height, blend),
            lookHeight = UnityEngine.Mathf.Lerp(a.lookHeight, b.lookHeight, blend),
            angleOffset = UnityEngine.Mathf.LerpAngle(a.angleOffset, b.angleOffset, blend),
            fieldOfView = UnityEngine.Mathf.Lerp(a.fieldOfView, b.fieldOfView, blend)
        };
    }
}
