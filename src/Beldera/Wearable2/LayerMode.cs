namespace Beldera.Wearable2 {
    /// <summary>
    /// How an item put on a layer treats the items already worn there.
    /// </summary>
    public enum LayerMode {
        RemoveOthers,
        KeepOthers
    }
}
