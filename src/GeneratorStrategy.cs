using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Decides which piece the terrain generator drops next, and where. This base strategy plays
/// freely: a random piece in a random allowed rotation, every Level.flatFrequency-th of them where
/// it lands lowest (which fills the ring's floors), the others on a random column.
/// </summary>
public class GeneratorStrategy : ScriptableObject
{
    /// <summary>
    /// One piece to drop: the id of its Part, its quarter turns and the step of its first column.
    /// </summary>
    [Serializable]
    public class Drop
    {
        public int part;
        public int rotation;
        public int position;
    }

    private int dropped;

    /// <summary>
    /// Called when the generator starts playing this strategy.
    /// </summary>
    public virtual void begin()
    {
        dropped = 0;
    }

    /// <summary>
    /// The next piece, or null when there is none to drop now (no piece data, or no column low
    /// enough for the chosen piece).
    /// </summary>
    public virtual Drop next(TerrainGenerator generator)
    {
        if (generator.parts == null || generator.parts.Count == 0)
        {
            return null;
        }

        var ids = generator.parts.Keys.ToList();
        var drop = new Drop { part = ids[Random.Range(0, ids.Count)] };
        var part = generator.parts[drop.part];

        var rotations = new List<int>();
        for (int i = 0; i < 4; i++)
        {
            if (part.allowedRotations[i])
            {
                rotations.Add(i);
            }
        }
        drop.rotation = rotations.Count > 0 ? rotations[Random.Range(0, rotations.Count)] : 0;

        int steps = Level.Instance.circleSteps;
        dropped++;
        int flatFrequency = Level.Instance.flatFrequency;
        if (flatFrequency <= 0 || dropped % flatFrequency != 0)
        {
            int position = Random.Range(0, steps);
            if (generator.fits(part, drop.rotation, position))
            {
                drop.position = position;
                return drop;
            }
        }

        // The lowest landing place; of several equally low ones, a random one.
        int best = int.MaxValue;
        var lowest = new List<int>();
        for (int position = 0; position < steps; position++)
        {
            if (!generator.fits(part, drop.rotation, position))
            {
                continue;
            }
            int height = generator.landing(part, drop.rotation, position);
            if (height < best)
            {
                best = height;
                lowest.Clear();
            }
            if (height == best)
            {
                lowest.Add(position);
            }
        }

        if (lowest.Count == 0)
        {
            return null;
        }
        drop.position = lowest[Random.Range(0, lowest.Count)];
        return drop;
    }
}
