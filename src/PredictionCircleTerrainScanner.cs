using UnityEngine;

/// <summary>
/// Scans the terrain the level generator predicts (the columns with the pieces still falling on
/// them already counted) around the runner, each frame. It keeps the predicted heights by step,
/// the same heights seen from the runner (relative to its floor, index 0 under it, then the steps
/// ahead in its running direction), the distances to the nearest obstacle ahead and behind and to
/// the nearest drop ahead, and the prediction made when the runner's current animator state
/// began. It raises PlayerPosChanged, PlayerHeightChanged and TerrainChanged when the runner's
/// step, its floor or the predicted terrain change, and hands the scan on to the animator.
/// </summary>
public class PredictionCircleTerrainScanner : CircleTerrainScanner
{
    [HideInInspector]
    public float distanceEdge, distanceBack;

    /// <summary>
    /// Predicted height (in blocks) of each step of the ring.
    /// </summary>
    [HideInInspector]
    public int[] predictedTerrain;
    /// <summary>
    /// Predicted heights seen from the runner: index i is i steps ahead, relative to its floor.
    /// </summary>
    [HideInInspector]
    public int[] localPredictedTerrain;
    [HideInInspector]
    public int[] predictedTerrainOnStateStart;
    /// <summary>
    /// State hash whose start predictedTerrainOnStateStart was taken at.
    /// </summary>
    [HideInInspector]
    public int cachedOnStateHash;
    /// <summary>
    /// The step the runner is on.
    /// </summary>
    [HideInInspector]
    public int playerPos;
    [HideInInspector]
    public int playerHeight;

    protected override void Awake()
    {
        base.Awake();
        int count = Level.Instance.circleSteps;
        predictedTerrain = new int[count];
        localPredictedTerrain = new int[count];
        predictedTerrainOnStateStart = new int[count];
    }

    void Start()
    {
        LevelOperations.Instance.subscribe<PlayerStateChange>(cacheOnStateStart, gameObject);
        LevelOperations.Instance.subscribe<PlayerStartTransition>(cacheOnStateStart, gameObject);
        scan();
        cacheOnStateStart(mc.actualState);
    }

    void Update()
    {
        int lastPos = playerPos;
        int lastHeight = playerHeight;
        bool terrainChanged = scan();

        if (playerPos != lastPos)
        {
            LevelOperations.Instance.call(BelderaEvent<PlayerPosChanged>.Default);
        }
        if (playerHeight != lastHeight)
        {
            LevelOperations.Instance.call(BelderaEvent<PlayerHeightChanged>.Default);
        }
        if (terrainChanged)
        {
            LevelOperations.Instance.call(BelderaEvent<TerrainChanged>.Default);
        }
    }

    void cacheOnStateStart(PlayerStateChange data)
    {
        cacheOnStateStart(data.hash);
    }

    void cacheOnStateStart(PlayerStartTransition data)
    {
        cacheOnStateStart(data.hash);
    }

    void cacheOnStateStart(int stateHash)
    {
        cachedOnStateHash = stateHash;
        System.Array.Copy(predictedTerrain, predictedTerrainOnStateStart, predictedTerrain.Length);
    }

    /// <summary>
    /// Reads the prediction and measures everything from the runner's position. True when the
    /// predicted terrain changed since the last scan.
    /// </summary>
    bool scan()
    {
        bool changed = false;
        int[] source = Level.Instance.terrain.terrain;
        for (int i = 0; i < predictedTerrain.Length && i < source.Length; i++)
        {
            if (predictedTerrain[i] != source[i])
            {
                predictedTerrain[i] = source[i];
                changed = true;
            }
        }

        Vector3 position = player.transform.position;
        float angle = CollisionResolver.getPositionAngle(position);
        playerPos = CollisionResolver.getStep(angle);
        playerHeight = CollisionResolver.heightToStepHeight(position.y);

        // Forward is the way the runner's angle grows when it runs (to the right it grows).
        float forward = mc.direction == MotionControl.Direction.Left ? -1f : 1f;
        float stepAngle = Level.Instance.angleStep;
        float centre = CollisionResolver.getPositionAngle(playerPos);
        int count = localPredictedTerrain.Length;
        for (int i = 0; i < count; i++)
        {
            localPredictedTerrain[i] = predictedTerrain[CollisionResolver.getStep(centre + forward * i * stepAngle)] - playerHeight;
        }
        for (int i = 0; i < structure.Length; i++)
        {
            structure[i] = i + 1 < count ? localPredictedTerrain[i + 1] : 0;
        }

        // From the runner to the end of its own step, ahead and behind.
        float stepLength = stepAngle * CollisionResolver.angleToLength;
        float toFront = Mathf.DeltaAngle(angle, centre + forward * stepAngle / 2f) * forward * CollisionResolver.angleToLength;
        float toBack = stepLength - toFront;

        distanceLow = count * stepLength;
        distanceHigh = count * stepLength;
        distanceEdge = count * stepLength;
        distanceBack = count * stepLength;
        bool low = false, high = false, edge = false, back = false;
        for (int k = 1; k < count; k++)
        {
            int ahead = localPredictedTerrain[k];
            if (!low && ahead > 0)
            {
                distanceLow = toFront + (k - 1) * stepLength;
                low = true;
            }
            if (!high && ahead > 1)
            {
                distanceHigh = toFront + (k - 1) * stepLength;
                high = true;
            }
            if (!edge && ahead < 0)
            {
                distanceEdge = toFront + (k - 1) * stepLength;
                edge = true;
            }
            if (!back && localPredictedTerrain[count - k] > 0)
            {
                distanceBack = toBack + (k - 1) * stepLength;
                back = true;
            }
        }
        distance = Mathf.Min(distanceLow, distanceHigh);

        send();
        return changed;
    }

    /// <summary>
    /// The animator's view of the scan: heights ahead (terrain0..4), under the runner and behind
    /// (terrainB0..2), and the distances.
    /// </summary>
    void send()
    {
        MotionParam mp = mc.mp;
        if (mp == null)
        {
            return;
        }
        int count = localPredictedTerrain.Length;
        int[] ahead = { mp.terrain0, mp.terrain1, mp.terrain2, mp.terrain3, mp.terrain4 };
        for (int i = 0; i < ahead.Length; i++)
        {
            mp.SetInteger(ahead[i], localPredictedTerrain[(i + 1) % count]);
        }
        int[] behind = { mp.terrainB0, mp.terrainB1, mp.terrainB2 };
        for (int i = 0; i < behind.Length; i++)
        {
            mp.SetInteger(behind[i], localPredictedTerrain[(count - 1 - i) % count]);
        }
        mp.SetInteger(mp.terrainPlayer, localPredictedTerrain[0]);
        mp.SetFloat(mp.distance, distance);
        mp.SetFloat(mp.distanceEdge, distanceEdge);
        mp.SetFloat(mp.distanceBack, distanceBack);
    }
}
