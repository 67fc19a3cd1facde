/// <summary>
/// A scripted run of pieces, dropped in the order written, one per generator interval; nothing
/// more once they are all dropped.
/// </summary>
public class PrescriptedStrategy : GeneratorStrategy
{
    public Drop[] drops = new Drop[0];

    /// <summary>
    /// When set, a drop's position counts steps ahead of the runner in its running direction;
    /// otherwise it is the step itself.
    /// </summary>
    public bool relativeToPlayer = true;

    private int index;

    public override void begin()
    {
        index = 0;
    }

    public override Drop next(TerrainGenerator generator)
    {
        return index < drops.Length ? place(drops[index++]) : null;
    }

    /// <summary>
    /// The drop with its position turned into a step of the ring.
    /// </summary>
    public Drop place(Drop drop)
    {
        int position = drop.position;
        if (relativeToPlayer)
        {
            var mc = Level.Instance.Mc;
            position = mc.stepCorrected + drop.position * (int)mc.direction;
        }

        return new Drop { part = drop.part, rotation = drop.rotation, position = CollisionResolver.normalizeStep(position) };
    }
}
