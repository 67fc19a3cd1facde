/// <summary>
/// Raised when the ring of a completed floor has been built as a line.
/// </summary>
public class TerrainFloorCompleted : BelderaEvent<TerrainFloorCompleted>
{
    public int floor;
    /// <summary>
    /// The highest floor the terrain's pieces may reach.
    /// </summary>
    public int maxFloorPhysic;
    /// <summary>
    /// True when the floor is completed while a recorded game is replayed.
    /// </summary>
    public bool replay;

    public TerrainFloorCompleted()
    {
    }

    public TerrainFloorCompleted(int floor, int maxFloorPhysic, bool replay)
    {
        this.floor = floor;
        this.maxFloorPhysic = maxFloorPhysic;
        this.replay = replay;
    }
}
