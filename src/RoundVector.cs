using UnityEngine;

/// <summary>
/// A place on the ring: a step (column) and a height above the ground.
/// </summary>
public struct RoundVector
{
    public int step;
    public float height;

    public RoundVector(int step, float height)
    {
        this.step = step;
        this.height = height;
    }

    /// <summary>
    /// World position at the centre of the step, at the height.
    /// </summary>
    public Vector3 GetVector()
    {
        return CollisionResolver.toWorldPos(CollisionResolver.getPositionAngle(step), height);
    }
}
