using System.Collections.Generic;

/// <summary>
/// Plays scripted strategies one after another. Strategies can be added while it plays: once the
/// current ones are used up it waits, and goes on with the next one added.
/// </summary>
public class PrescriptedStrategyCombinator : GeneratorStrategy
{
    public List<PrescriptedStrategy> strategies = new List<PrescriptedStrategy>();

    private int current;
    private int index;

    public void AddStategy(PrescriptedStrategy strategy)
    {
        strategies.Add(strategy);
    }

    public override void begin()
    {
        current = 0;
        index = 0;
    }

    public override Drop next(TerrainGenerator generator)
    {
        while (current < strategies.Count)
        {
            var strategy = strategies[current];
            if (strategy != null && index < strategy.drops.Length)
            {
                return strategy.place(strategy.drops[index++]);
            }
            current++;
            index = 0;
        }

        return null;
    }
}
