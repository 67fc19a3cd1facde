/// <summary>
/// Labels of the four quarter turns of a piece, in the order of Part.allowedRotations.
/// </summary>
public enum Rotations
{
    Rotate0,
    Rotate90,
    Rotate180,
    Rotate270
}
