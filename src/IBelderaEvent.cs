/// <summary>
/// Marks the event classes raised and subscribed through LevelOperations.
/// </summary>
public interface IBelderaEvent
{
}
