using UnityEngine;

/// <summary>
/// Settings shared by every level (the asset Resources/GlobalSettings): the physics layers of the
/// falling and the resting cubes.
/// </summary>
public class GlobalSettings : ScriptableObject
{
    public string fallingCubeLayerString = "fallingcubes";
    public string stayCubeLayerString = "staycubes";
    public LayerMask fallingCubeLayer;
}
