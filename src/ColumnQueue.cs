using System.Collections.Generic;

/// <summary>
/// The pieces falling onto one column that have not reached it yet, in the order they were
/// dropped, so the first one is the next to land.
/// </summary>
public class ColumnQueue
{
    private readonly List<PartHandler> parts = new List<PartHandler>();

    /// <summary>
    /// The next piece to land on the column, or null when none is falling onto it.
    /// </summary>
    public PartHandler Peek()
    {
        return parts.Count > 0 ? parts[0] : null;
    }

    public bool Contains(PartHandler part)
    {
        return parts.Contains(part);
    }

    public void Enqueue(PartHandler part)
    {
        if (!parts.Contains(part))
        {
            parts.Add(part);
        }
    }

    public bool Remove(PartHandler part)
    {
        return parts.Remove(part);
    }
}
