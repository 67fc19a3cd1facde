/// <summary>
/// What a message slot does with a new message while it shows another: replace it, queue the new
/// one behind it, or drop the new one.
/// </summary>
public enum MessagePriority
{
    Overwrite,
    Wait,
    Ignore
}
