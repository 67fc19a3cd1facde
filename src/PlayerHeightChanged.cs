/// <summary>
/// The runner's floor (its height in blocks) changed.
/// </summary>
public class PlayerHeightChanged : BelderaEvent<PlayerHeightChanged>
{
}
