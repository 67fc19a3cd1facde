/// <summary>
/// Raised when the bottom floor of the terrain has become a line beneath it: the ground sinks by
/// one block and the line's ring is built in its place.
/// </summary>
public class MoveTerrainUp : BelderaEvent<MoveTerrainUp>
{
}
