/*
 * Keeps a warning sprite turned toward the camera's heading about the vertical axis, and narrows
 * it when seen edge-on.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WarningBlur : MonoBehaviour
{
    private Transform cameraTransform;
    private float size = 1.5f;

    private void Start()
    {
        cameraTransform = Camera.main.transform;
    }

    private void Update()
    {
        var rotation = new Quaternion();
        rotation = Quaternion.Euler(new Vector3(0, cameraTransform.rotation.eulerAngles.y, 0));
        transform.rotation = rotation;
        var local = transform.localRotation;
        // Folds the yaw into the range 0 to 180, so opposite directions give the same width.
        if (local.eulerAngles.y > 180)
        {
            var eulerAngles = local.eulerAngles;
            eulerAngles.y -= 180;
            local.eulerAngles = eulerAngles;
        }

        // The width factor peaks at yaw 90 and is smallest at 0 or 180. For yaw 90: |90 − 0| + 10
        // = 100, giving 1.0. For yaw 0: |90 − 90| + 10 = 10, giving 0.1. Times size, the width
        // ranges from 0.15 to 1.5.
        var scale = Mathf.Abs(90 - Mathf.Abs(local.eulerAngles.y - 90)) + 10;
        scale /= 100;
        transform.localScale = new Vector3(scale * size, size, 1);
        transform.localPosition = Vector3.zero;
        // Recentres on the parent, then steps one unit backward along the sprite's own facing.
        transform.position += transform.TransformDirection(Vector3.back);
    }
}
