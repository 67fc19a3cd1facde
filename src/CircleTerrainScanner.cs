using UnityEngine;

/// <summary>
/// Scans the ring terrain around the runner: the heights of the next steps in its running
/// direction (structure, relative to the runner) and how far it can run before it meets a column
/// at foot height (distanceLow) or at head height (distanceHigh); distance is the nearer one.
/// </summary>
public class CircleTerrainScanner : MonoBehaviour
{
    /// <summary>
    /// Number of steps ahead kept in structure.
    /// </summary>
    public int steps = 5;
    /// <summary>
    /// Highest step height the scan looks for above the runner.
    /// </summary>
    public int maxheight = 3;

    [HideInInspector]
    public int[] structure;
    [HideInInspector]
    public float distanceLow, distanceHigh, distance;

    protected MotionControl mc;
    protected GameObject player;

    protected virtual void Awake()
    {
        mc = GetComponent<MotionControl>();
        player = gameObject;
        structure = new int[steps];
    }
}
