using System;
using UnityEngine;

/// <summary>
/// A stored local position, rotation and scale.
/// </summary>
[Serializable]
public struct TransformData
{
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 scale;

    /// <summary>
    /// At the parent's origin, unrotated, at scale one.
    /// </summary>
    public static TransformData Zero
    {
        get { return new TransformData { position = Vector3.zero, rotation = Quaternion.identity, scale = Vector3.one }; }
    }

    public void restore(Transform transform)
    {
        transform.localPosition = position;
        transform.localRotation = rotation;
        transform.localScale = scale;
    }
}
