/// <summary>
/// Values of the runner's local predicted terrain: heights relative to the runner's column, so
/// level ground is 0.
/// </summary>
public enum TerrainType
{
    ground = 0
}
