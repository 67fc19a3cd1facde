namespace Gesturator
{
    /// <summary>
    /// Whether a gesture is being drawn (BEGIN) or none is (END).
    /// </summary>
    public enum GestPhase
    {
        BEGIN,
        END
    }
}
