using System;

namespace Beldera.Wearable2 {
    /// <summary>
    /// Kinds of clothing an item belongs to; an item may be of several. A spawnable part can ask for
    /// a kind that some worn item must have.
    /// </summary>
    [Flags]
    public enum Category {
        None = 0,
        All = ~0
    }
}
