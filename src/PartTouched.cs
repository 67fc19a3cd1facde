/// <summary>
/// Raised when the player taps a falling piece.
/// </summary>
public class PartTouched : BelderaEvent<PartTouched>
{
    public PartHandler part;

    public PartTouched()
    {
    }

    public PartTouched(PartHandler part)
    {
        this.part = part;
    }
}
