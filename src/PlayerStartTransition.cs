/// <summary>
/// The runner's animator started a transition (layer 0); hash is the short name hash of the state
/// it goes to.
/// </summary>
public class PlayerStartTransition : BelderaEvent<PlayerStartTransition>
{
    public int hash;

    public PlayerStartTransition(int hash)
    {
        this.hash = hash;
    }

    public PlayerStartTransition()
    {
    }
}
