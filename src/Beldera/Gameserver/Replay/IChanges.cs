namespace Beldera.Gameserver.Replay
{
    /// <summary>
    /// One recorded change of a replay, stamped with the replay time at which it happened.
    /// </summary>
    public interface IChanges
    {
        float Time { get; }
    }
}
