/// <summary>
/// The runner's animator entered a new state (layer 0); hash is the state's short name hash.
/// </summary>
public class PlayerStateChange : BelderaEvent<PlayerStateChange>
{
    public int hash;

    public PlayerStateChange(int hash)
    {
        this.hash = hash;
    }

    public PlayerStateChange()
    {
    }
}
