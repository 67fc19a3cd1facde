/// <summary>
/// A trick or bonus was scored: its shown name (with an "Nx " prefix for repeats), its base bonus
/// and the jump multiplier it was scored with.
/// </summary>
public class ScoreAdded : BelderaEvent<ScoreAdded>
{
    public string name;
    public int bonus;
    public int jumpMultiplier;

    public ScoreAdded(string name, int bonus, int jumpMultiplier)
    {
        this.name = name;
        this.bonus = bonus;
        this.jumpMultiplier = jumpMultiplier;
    }

    public ScoreAdded()
    {
    }
}
