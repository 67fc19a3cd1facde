namespace Beldera.Persist
{
    /// <summary>
    /// Where a change of persisted data comes from.
    /// </summary>
    public enum Source
    {
        UserChange,
        Server,
        LocalStorage,
        Initialisation
    }
}
