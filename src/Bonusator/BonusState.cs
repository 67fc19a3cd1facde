namespace Bonusator
{
    /// <summary>
    /// Life of a bonus pickup on the ring: it is Waiting from Spawn until the player uses it or a
    /// falling cube destroys it.
    /// </summary>
    public enum BonusState
    {
        Destroyed,
        Waiting,
        Used
    }
}
