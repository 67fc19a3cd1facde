using System.Collections.Generic;
using Beldera;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Drops the pieces onto the ring of columns, as its strategy picks them, and keeps the heights of
/// the columns. A piece is built at the ring's axis, turned so its first column lies on its step,
/// spawnDistance floors above where it will land; it falls by itself (PartHandler), counts as
/// terrain once it nears its place and rests there. When every column reaches above the bottom
/// floor, that floor becomes a line: its cubes go, everything above comes down a floor and the
/// ground sinks with the new line (moveTerrainUp).
/// </summary>
public class TerrainGenerator : MonoBehaviour
{
    /// <summary>
    /// Pieces are dropped only while set.
    /// </summary>
    public bool generate = true;

    [SerializeField]
    private GeneratorStrategy _strategy;

    /// <summary>
    /// The pieces that can be dropped, by id.
    /// </summary>
    public PartDictionary parts = new PartDictionary();

    /// <summary>
    /// Height in floors of each column: its resting cubes and the pieces about to land on it.
    /// </summary>
    public int[] terrain;

    /// <summary>
    /// Height in floors of each column's resting cubes.
    /// </summary>
    public int[] stayTerrain;

    public ActiveColumns activeColumns;

    /// <summary>
    /// Pieces that are falling.
    /// </summary>
    public int activeCubeCount;

    /// <summary>
    /// Floors that became lines under the terrain, so the runner's floor counted from the first
    /// ground is its floor plus this.
    /// </summary>
    public int fakeFloorCount;

    /// <summary>
    /// The highest floor the pieces may reach: a piece that would rest above it is not dropped.
    /// </summary>
    public int maxFloorPhysic = 12;

    /// <summary>
    /// Floors above its landing height at which a piece appears.
    /// </summary>
    public float spawnDistance = 12f;

    /// <summary>
    /// Blocks per second at which the ground sinks when a floor becomes a line.
    /// </summary>
    public float moveTerrainUpSpeed = 1f;

    /// <summary>
    /// Distance above its place within which a falling piece counts as terrain.
    /// </summary>
    public float setStayLimit = 0.5f;

    /// <summary>
    /// Steps from the runner within which pieces fall at their own speed; farther ones fall
    /// faster, up to 1 + maxSpeedMultiplication times on the far side of the ring.
    /// </summary>
    public int minDistanceToMultiplicate = 4;

    public float maxSpeedMultiplication = 2f;

    /// <summary>
    /// Gives each piece a mesh collider of its whole shape too.
    /// </summary>
    public bool meshCollider = true;

    public UnityEvent OnCubeDestroyed = new UnityEvent();

    /// <summary>
    /// Heights once every dropped piece has landed; new pieces land on these.
    /// </summary>
    private int[] futureTerrain;

    /// <summary>
    /// The pieces on the ring in the order they were dropped.
    /// </summary>
    private readonly List<PartHandler> handlers = new List<PartHandler>();

    private float spawnTimer;

    /// <summary>
    /// Setting a strategy starts it from its beginning, one interval before its first drop.
    /// </summary>
    public GeneratorStrategy strategy
    {
        get { return _strategy; }
        set
        {
            _strategy = value;
            spawnTimer = 0f;
            if (value != null)
            {
                value.begin();
            }
        }
    }

    /// <summary>
    /// The height of the highest resting column.
    /// </summary>
    public int maxHeight
    {
        get
        {
            int max = 0;
            for (int i = 0; i < stayTerrain.Length; i++)
            {
                max = Mathf.Max(max, stayTerrain[i]);
            }
            return max;
        }
    }

    private void Awake()
    {
        int steps = Level.Instance.circleSteps;
        terrain = new int[steps];
        stayTerrain = new int[steps];
        futureTerrain = new int[steps];
        activeColumns = new ActiveColumns(this, steps);
        if (_strategy != null)
        {
            _strategy.begin();
        }
    }

    /// <summary>
    /// Asks the strategy for a piece every Level.spawnSpeed seconds of terrain time.
    /// </summary>
    private void Update()
    {
        if (!generate || _strategy == null)
        {
            return;
        }

        spawnTimer += TimeScaler.terrainDeltaTime;
        if (spawnTimer < Level.Instance.spawnSpeed)
        {
            return;
        }

        spawnTimer = 0f;
        var drop = _strategy.next(this);
        if (drop != null)
        {
            spawn(drop);
        }
    }

    /// <summary>
    /// Height at which the piece's reference (its lowest floor) rests when dropped at position:
    /// the highest of its columns' landing heights.
    /// </summary>
    public int landing(Part part, int rotation, int position)
    {
        int[] shape = part.shapes[rotation];
        int height = int.MinValue;
        for (int i = 0; i < shape.Length; i++)
        {
            height = Mathf.Max(height, futureTerrain[column(position + i)] - shape[i]);
        }
        return height;
    }

    /// <summary>
    /// True when the piece dropped at position stays within maxFloorPhysic.
    /// </summary>
    public bool fits(Part part, int rotation, int position)
    {
        int height = landing(part, rotation, position);
        int[] heights = part.heights[rotation];
        for (int i = 0; i < heights.Length; i++)
        {
            if (height + heights[i] > maxFloorPhysic)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Builds the piece of the drop above its landing place and lets it fall. Returns null when
    /// the piece is unknown or would rest above maxFloorPhysic.
    /// </summary>
    public PartHandler spawn(GeneratorStrategy.Drop drop)
    {
        Part part;
        if (!parts.TryGetValue(drop.part, out part))
        {
            Debug.LogWarningFormat("No part {0} to drop.", drop.part);
            return null;
        }

        int rotation = CaMath.mod(drop.rotation, 4);
        int position = column(drop.position);
        if (!fits(part, rotation, position))
        {
            return null;
        }

        int destination = landing(part, rotation, position);
        int[] heights = part.heights[rotation];
        for (int i = 0; i < heights.Length; i++)
        {
            futureTerrain[column(position + i)] = destination + heights[i];
        }

        var level = Level.Instance;
        var piece = new GameObject("part " + part.id);
        piece.transform.SetParent(transform, false);
        piece.transform.position = new Vector3(0f, destination + spawnDistance, 0f);
        piece.transform.rotation = Quaternion.Euler(0f, position * level.angleStep, 0f);

        Mesh mesh = part.meshes != null && part.meshes.Length > rotation ? part.meshes[rotation] : null;
        piece.AddComponent<MeshFilter>().sharedMesh = mesh;
        piece.AddComponent<MeshRenderer>();
        if (meshCollider)
        {
            piece.AddComponent<MeshCollider>().sharedMesh = mesh;
        }

        // One cube per cell, each turned onto its own column, with its box collider on a child.
        var cells = part.vectors[rotation];
        var blocks = new Transform[cells.Length];
        var colliders = new BoxCollider[cells.Length];
        float width = 2f * Mathf.PI * level.radius / level.circleSteps;
        for (int k = 0; k < cells.Length; k++)
        {
            var block = Instantiate(level.cube, piece.transform);
            block.transform.localPosition = new Vector3(0f, cells[k].y, 0f);
            block.transform.localRotation = Quaternion.Euler(0f, cells[k].x * level.angleStep, 0f);
            var box = new GameObject("collider");
            box.transform.SetParent(block.transform, false);
            var collider = box.AddComponent<BoxCollider>();
            collider.center = new Vector3(level.radius, 0.5f, 0f);
            collider.size = new Vector3(level.blockTickness, 1f, width);
            blocks[k] = block.transform;
            colliders[k] = collider;
        }

        var handler = piece.AddComponent<PartHandler>();
        handler.blocks = blocks;
        handler.Colliders = colliders;
        handler.init(this, destination, part, rotation, position, (int[])futureTerrain.Clone(), false);
        handlers.Add(handler);
        activeColumns.add(handler);
        return handler;
    }

    /// <summary>
    /// Heights again from the pieces on the ring: the resting ones as they lie, the falling ones
    /// landed anew in the order they were dropped, so pieces above a deleted one fall further.
    /// </summary>
    public void ScanTerrain()
    {
        for (int i = 0; i < stayTerrain.Length; i++)
        {
            stayTerrain[i] = 0;
        }

        foreach (var handler in handlers)
        {
            if (handler.stay)
            {
                raise(stayTerrain, handler, handler.destinationY);
            }
        }

        stayTerrain.CopyTo(terrain, 0);
        stayTerrain.CopyTo(futureTerrain, 0);
        foreach (var handler in handlers)
        {
            if (handler.stay)
            {
                continue;
            }

            int destination = landing(handler.part, handler.rotation, handler.position);
            if (destination != handler.destinationY)
            {
                handler.updateDestinationY(destination);
            }
            raise(futureTerrain, handler, destination);
            if (handler.isPassed())
            {
                raise(terrain, handler, destination);
            }
        }
    }

    /// <summary>
    /// The bottom floor becomes a line: its resting cubes are taken into the line, every resting
    /// piece comes down a floor (pieces left with no cube go), falling pieces land a floor lower,
    /// the runner comes down with the terrain under it, and the ground sinks (MoveTerrainUp).
    /// </summary>
    public void moveTerrainUp()
    {
        PartToLineConvertor.Instance.convertFloor(0, handlers);
        for (int i = handlers.Count - 1; i >= 0; i--)
        {
            var handler = handlers[i];
            if (!handler.stay)
            {
                continue;
            }

            handler.transform.position -= Vector3.up;
            handler.updateDestinationY(handler.destinationY - 1);
            bool anyCube = false;
            foreach (var block in handler.blocks)
            {
                anyCube |= block.gameObject.activeSelf;
            }
            if (!anyCube)
            {
                handlers.RemoveAt(i);
                Destroy(handler.gameObject);
            }
        }

        ScanTerrain();

        var player = Level.Instance.playerTr;
        if (player != null && CollisionResolver.heightToStepHeight(player.position.y) >= 1)
        {
            player.position -= Vector3.up;
        }

        fakeFloorCount++;
        LevelOperations.Instance.call(BelderaEvent<MoveTerrainUp>.Default);
    }

    internal void partPassed(PartHandler handler)
    {
        raise(terrain, handler, handler.destinationY);
    }

    /// <summary>
    /// A piece at rest may complete the bottom floor, even more than one floor at once.
    /// </summary>
    internal void partStayed(PartHandler handler)
    {
        raise(stayTerrain, handler, handler.destinationY);
        raise(terrain, handler, handler.destinationY);
        while (lowest(stayTerrain) >= 1)
        {
            moveTerrainUp();
        }
    }

    internal void partDestroyed(PartHandler handler)
    {
        activeCubeCount--;
        handlers.Remove(handler);
        Destroy(handler.gameObject);
    }

    /// <summary>
    /// Raises the heights of the piece's columns to its tops when it rests at destination.
    /// </summary>
    private void raise(int[] heights, PartHandler handler, int destination)
    {
        int[] tops = handler.part.heights[handler.rotation];
        for (int i = 0; i < tops.Length; i++)
        {
            int c = column(handler.position + i);
            heights[c] = Mathf.Max(heights[c], destination + tops[i]);
        }
    }

    private static int lowest(int[] heights)
    {
        int min = int.MaxValue;
        for (int i = 0; i < heights.Length; i++)
        {
            min = Mathf.Min(min, heights[i]);
        }
        return min;
    }

    private int column(int position)
    {
        return CaMath.mod(position, terrain.Length);
    }
}
