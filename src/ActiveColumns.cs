/// <summary>
/// The falling pieces by column: a piece sits in the queue of every column it covers from its drop
/// until it reaches its place (passToStay), is deleted, or comes to rest.
/// </summary>
public class ActiveColumns
{
    private static ActiveColumns instance;

    /// <summary>
    /// The columns of the level's terrain generator.
    /// </summary>
    public static ActiveColumns getInstance()
    {
        return instance;
    }

    public ColumnQueue[] activeFallings;

    private readonly TerrainGenerator generator;

    public ActiveColumns(TerrainGenerator generator, int columns)
    {
        this.generator = generator;
        activeFallings = new ColumnQueue[columns];
        for (int i = 0; i < columns; i++)
        {
            activeFallings[i] = new ColumnQueue();
        }
        instance = this;
    }

    /// <summary>
    /// Queues a dropped piece on the columns it covers.
    /// </summary>
    public void add(PartHandler part)
    {
        int width = part.part.shapes[part.rotation].Length;
        for (int i = 0; i < width; i++)
        {
            activeFallings[column(part.position + i)].Enqueue(part);
        }
    }

    /// <summary>
    /// The next piece to land on the column at position, or null.
    /// </summary>
    public PartHandler get(int position)
    {
        return activeFallings[column(position)].Peek();
    }

    /// <summary>
    /// A piece close to its place counts as terrain from now on.
    /// </summary>
    public void passToStay(PartHandler part)
    {
        remove(part);
        generator.partPassed(part);
    }

    /// <summary>
    /// A piece has come to rest.
    /// </summary>
    public void setStay(PartHandler part)
    {
        remove(part);
        generator.partStayed(part);
    }

    /// <summary>
    /// A piece was deleted before reaching its place.
    /// </summary>
    public void destroy(PartHandler part)
    {
        remove(part);
        generator.partDestroyed(part);
    }

    private void remove(PartHandler part)
    {
        for (int i = 0; i < activeFallings.Length; i++)
        {
            activeFallings[i].Remove(part);
        }
    }

    private int column(int position)
    {
        return Beldera.CaMath.mod(position, activeFallings.Length);
    }
}
