/*
 * Moves one piece through a ring of columns. init sets its part, rotation, first column and
 * destination height. Each Update then lowers the piece, or raises it when upside, at a speed that
 * drag wears down, clamps it at destinationY and, on arrival, calls SetStay to mark it resting and
 * disable the component. speedMultiplicator scales this motion: adaptSpeed sets it from the step
 * distance to Level.Instance.Mc.stepCorrected, and touch raises it to 10. Other code reads
 * per-column extents through getStartEnd and predictions through stayAfter. fadeout or delete take
 * the piece out of play.
 */
using UnityEngine;
using System;
using Beldera;

public class PartHandler : MonoBehaviour, ITouchable
{
    public TerrainGenerator terrainGenerator;
    public Transform[] blocks;
    private MeshFilter _filter;
    private MeshRenderer _renderer;
    private MeshCollider _collider;
    /// <summary>
    /// Resting height the piece moves to; it stays -1 until init or updateDestinationY sets it.
    /// </summary>
    public int destinationY = -1;
    public bool upside = false;
    /// <summary>
    /// -1 means the current fade has not yet recorded its start height.
    /// </summary>
    private float originalY = -1f;
    [SerializeField]
    private Level level;
    public bool convertedToLine;
    private BoxCollider[] colliders;
    /// <summary>
    /// Set by the Colliders setter. The next Update of a falling piece moves the object and its
    /// colliders to the falling layer and then clears this flag.
    /// </summary>
    private bool needToChangeLayer = false;
    public Part part;
    public int position;

    public int rotation;

    public int[] terrainAfter;

    public bool stay;

    public bool _fadeout;

    public float drag;

    private float initDistance;//distance between init height and completely stay position

    private float initHeight;//position where part initialized

    /// <summary>
    /// Seconds of fall so far, summed from TimeScaler.terrainDeltaTime; it is saved in Record and
    /// fed back through restore.
    /// </summary>
    private float fallingTime;

    /// <summary>
    /// Becomes true once the piece comes within setStayLimit of its destination and is handed to
    /// activeColumns.passToStay; delete refuses pieces in this state.
    /// </summary>
    private bool passed;

    private int fallingLayer;

    private int stayLayer;
    
    /// <summary>
    /// Per-column (bottom, top) results of getStartEnd, valid only while the matching cacheTime
    /// entry equals the current frame count.
    /// </summary>
    private Vector2[] startEndCache;

    private int[] cacheTime;

    private float velocity;

    public int distance;

    public bool initialized;

    public float speedMultiplicator = 1f;


    /// <summary>
    /// Assigning colliders only flags the layer change, which the next falling Update applies.
    /// </summary>
    public BoxCollider[] Colliders
    {
        get => colliders;
        set
        {
            colliders = value;
            needToChangeLayer = true;
        }
    }

    private void SetLayerToColliders(int layer)
    {
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].gameObject.layer = layer;
        }
    }

    /// <summary>
    /// Each of these getters looks up its component on first use, and again whenever the cached
    /// value compares equal to null.
    /// </summary>
    public MeshFilter filter
    {
        get
        {
            if (_filter == null)
            {
                _filter = GetComponent<MeshFilter>();
            }

            return _filter;
        }
    }

    public MeshRenderer renderer
    {
        get
        {
            if (_renderer == null)
            {
                _renderer = GetComponent<MeshRenderer>();
            }

            return _renderer;
        }
    }

    public MeshCollider collider
    {
        get
        {
            if (_collider == null)
            {
                _collider = GetComponent<MeshCollider>();
            }

            return _collider;
        }
    }

    public bool isPassed()
    {
        return passed;
    }

    /// <summary>
    /// Level.Instance and its settings must exist before this component wakes, because the layer
    /// indices are resolved here from their names.
    /// </summary>
    public void Awake()
    {
        fallingLayer = LayerMask.NameToLayer(Level.Instance.settings.fallingCubeLayerString);
        stayLayer = LayerMask.NameToLayer(Level.Instance.settings.stayCubeLayerString);
        level = Level.Instance;
    }

    /// <summary>
    /// Returns null for an inactive piece, so deleted or unused handlers produce no record.
    /// </summary>
    public Record getRecord()
    {
        if (!gameObject.activeSelf)
        {
            return null;
        }

        Record record = new Record();
        record.rotation = rotation;
        record.position = position;
        record.destination = destinationY;
        record.stay = stay;
        record.partId = part.id;
        record.fallingTime = fallingTime;
        record.initHeight = initHeight;
        record.upside = upside;
        return record;
    }

    [Serializable]
    public class Record
    {
        public int rotation;
        public int position;
        public int destination;
        public bool stay;
        public float initHeight;
        public float fallingTime;
        public int partId;
        public bool upside;
    }

    /// <summary>
    /// A handler that init has not yet set up disables itself here; init re-enables it and
    /// reallocates both caches.
    /// </summary>
    void Start()
    {
        if (!initialized)
        {
            enabled = false;
        }

        startEndCache = new Vector2[Level.Instance.circleSteps];
        cacheTime = new int[Level.Instance.circleSteps];
    }

    /// <summary>
    /// distance is the smaller step distance from either end column of the piece. Beyond
    /// minDistanceToMultiplicate the multiplier grows linearly and reaches 1 +
    /// maxSpeedMultiplication at half the ring; circleSteps / 2 is integer division. Example:
    /// circleSteps 40, minimum 5, maximum 2 and distance 12 give 1 + 2 * 7 / 15 ≈ 1.93. A staying
    /// piece keeps its current value.
    /// </summary>
    public void adaptSpeed()
    {
        if (!stay)
        {
            distance = Mathf.Min(CollisionResolver.DeltaStep(position, Level.Instance.Mc.stepCorrected)
                , CollisionResolver.DeltaStep(position + part.shapes[rotation].Length - 1,Level.Instance.Mc.stepCorrected));
            if (distance <= terrainGenerator.minDistanceToMultiplicate)
            {
                speedMultiplicator = 1f;
            }
            else
            {
                speedMultiplicator = 1f + terrainGenerator.maxSpeedMultiplication *
                    (float) (distance - terrainGenerator.minDistanceToMultiplicate) /
                    ((Level.Instance.circleSteps / 2) - terrainGenerator.minDistanceToMultiplicate);
            }
        }
    }

    /// <summary>
    /// init resets initHeight and fallingTime from the current transform, so the saved values must
    /// be written after it. The piece is then placed at its predicted height, and one Update
    /// applies clamping and stay handling right away.
    /// </summary>
    public void restore(TerrainGenerator terrainGenerator, int destinationY, Part part, int rotation, int position,
        int[] terrainAfter, float initHeight, float fallingTime, bool upside)
    {
        init(terrainGenerator, destinationY, part, rotation, position, terrainAfter, upside);
        this.initHeight = initHeight;
        this.fallingTime = fallingTime;
        transform.position = new Vector3(0, resolveHeightAfter(fallingTime), 0);
        Update();
    }

    /// <summary>
    /// The transform must already sit at the spawn height, because initDistance and initHeight are
    /// read from it.
    /// </summary>
    public void init(TerrainGenerator terrainGenerator, int destinationY, Part part, int rotation, int position,
        int[] terrainAfter, bool upside)
    {
        convertedToLine = false;
        renderer.enabled = true;

        this.upside = upside;
        this.terrainGenerator = terrainGenerator;
        this.terrainAfter = terrainAfter;
        this.destinationY = destinationY;
        this.part = part;
        this.rotation = rotation;
        this.position = position;
        initDistance = transform.position.y - destinationY;
        initHeight = transform.position.y;
        drag = Level.Instance.blockDrag;
        speed = Level.Instance.startBlockSpeed;
        // v² / (2d) is the deceleration that would bring speed to zero exactly after initDistance;
        // staying 0.1 below it keeps the piece moving when it arrives. Example: speed 10 and
        // initDistance 20 give a cap of 2.4.
        float maxDrag = speed * speed / (2f * initDistance) - 0.1f;
        if (drag > maxDrag)
        {
            drag = maxDrag;
        }

        stay = false;
        initialized = true;
        gameObject.SetActive(true);
        enabled = true;
        // This increment is balanced by the decrement in SetStay.
        terrainGenerator.activeCubeCount++;
        fallingTime = 0;
        passed = false;
        startEndCache = new Vector2[Level.Instance.circleSteps];
        cacheTime = new int[Level.Instance.circleSteps];
        adaptSpeed();
    }

    public void updateDestinationY(int i)
    {
        destinationY = i;
    }

    /// <summary>
    /// Returns the world-space bottom and top of the piece in absolute column pos. pos is mapped to
    /// the piece's own column as pos - position modulo circleSteps; for example, position 5 and pos
    /// 7 read shapes and heights at index 2. pos must be a column the piece covers. The result is
    /// cached for the rest of the frame.
    /// </summary>
    public Vector2 getStartEnd(int pos)
    {
        if (pos >= 0 && pos > Level.Instance.circleSteps - 1)
        {
        }
        
        if (cacheTime[pos] == Time.frameCount)
        {
            return startEndCache[pos];
        }

        int cachePos = Beldera.CaMath.mod(pos - position, Level.Instance.circleSteps);
        startEndCache[pos] = new Vector2(part.shapes[rotation][cachePos] + transform.position.y,
            part.heights[rotation][cachePos] + transform.position.y);
        cacheTime[pos] = Time.frameCount;
        return startEndCache[pos];
    }

    /// <summary>
    /// Steps t in increments of 0.1 until the distance covered under the current speed and drag,
    /// speed·t − ½·drag·t², reaches initDistance. It returns 10 when that takes longer, and
    /// speedMultiplicator is not applied.
    /// </summary>
    public float getFallingDuration()
    {
        if (!initialized)
        {
            Debug.LogWarning("Try to get falling duration, but PartHandler doesnt initialized.");
            return -1;
        }

        float maxTime = 10f;
        for (float t = 0; t < maxTime; t += 0.1f)
        {
            float distance = speed * t - 0.5f * drag * t * t;
            if (distance >= initDistance)
            {
                maxTime = t;
                break;
            }
        }

        return maxTime;
    }

    private void Update()
    {
        resolvedInThisFrame = false;
        if (fadeout)
        {
            Vector3 pos = transform.position;
            if (originalY == -1)
            {
                originalY = pos.y;
            }
            
            // The target is always 20 above the current height, so the piece keeps rising until it
            // is 20 above originalY.
            pos.y = Mathf.SmoothDamp(pos.y, pos.y + 20, ref velocity, 0.8f);
            transform.position = pos;
            if (pos.y > originalY + 20)
            {
                fadeout = false;
            }
        }
        else if (!stay)
        {
            if (needToChangeLayer)
            {
                gameObject.layer = fallingLayer;
                SetLayerToColliders(fallingLayer);
                needToChangeLayer = false;
            }

            Vector3 pos = transform.position;
            pos.y = resolveHeightRealTime();

            // Clamping assigns destinationY exactly, which lets the equality test below detect
            // arrival.
            if (upside)
            {
                pos.y = Mathf.Min(pos.y, destinationY);
            }
            else
            {
                pos.y = Mathf.Max(pos.y, destinationY);
            }

            if (!passed && pos.y - terrainGenerator.setStayLimit < destinationY)
            {
                terrainGenerator.activeColumns.passToStay(this);
                passed = true;
            }

            transform.position = pos;
            if (pos.y == destinationY)
            {
                SetStay();
            }

            fallingTime += TimeScaler.terrainDeltaTime;
            
            
            // For an upside piece, Level.Instance.playerTr is lifted to the piece's top edge in
            // whichever of its columns equals Level.Instance.Mc.stepCorrected.
            if (upside)
            {
                for (int i = 0; i < part.shapes[rotation].Length; i++)
                {
                    if (Level.Instance.Mc.stepCorrected == CollisionResolver.normalizeStep(position + i))
                    {
                        Level.Instance.playerTr.position = new Vector3(Level.Instance.playerTr.position.x, pos.y + part.heights[rotation][i], Level.Instance.playerTr.position.z);
                    }
                }
            }
        }
    }

    private bool resolvedInThisFrame;
    private bool stayResult;
    /// <summary>
    /// The answer is memoised per frame: later calls in the same frame return the first answer
    /// whatever their arguments, and once the component is disabled the last answer is kept. The
    /// answer is true when the predicted height is within 0.05 of destinationY and either the
    /// column at playerPos is not held by this piece or the piece is upside.
    /// </summary>
    public bool stayAfter(float time, int playerPos)
    {
        if (resolvedInThisFrame)
        {
            return stayResult;
        }

        resolvedInThisFrame = true;
        stayResult =  resolveHeightAfter(time) - 0.05f < destinationY && (terrainGenerator.activeColumns.get(playerPos) != this || upside) ;
        return stayResult;
    }

    private float speed;

    private float lastMove;

    /// <summary>
    /// This method changes speed, so it must run once per frame. speed loses
    /// speedMultiplicator·drag·dt but never drops below 0.1, and the step is
    /// speedMultiplicator·speed·dt. Example: speed 5, drag 2, multiplier 1 and dt 0.02 give speed
    /// 4.96 and a step of 0.0992.
    /// </summary>
    public float resolveHeightRealTime()
    {
        speed = Mathf.Max(0.1f, speed - speedMultiplicator * drag * TimeScaler.terrainDeltaTime);
       
        if (upside)
        {
            var pos = transform.position;
            return pos.y + Mathf.Max(0, speedMultiplicator * speed * TimeScaler.terrainDeltaTime);
        }

        return transform.position.y - Mathf.Max(0, speedMultiplicator * speed * TimeScaler.terrainDeltaTime);
    }

    /// <summary>
    /// Predicts the height after a time, starting from the current height with the current speed
    /// and drag; any result above initHeight or below destinationY maps to destinationY. Example:
    /// height 10, speed 4, drag 1 and time 2 give 10 − (8 − 2) = 4.
    /// </summary>
    public float resolveHeightAfter(float fallingTime)
    {
        float result = transform.position.y - (speed * fallingTime - 0.5f * drag * fallingTime * fallingTime);
        if (result > initHeight || result < destinationY)
        {
            return destinationY;
        }
        return result;
    }

    /// <summary>
    /// Also called from resetPosition, which calls it only for a piece not yet staying, so
    /// activeCubeCount is decremented once per fall.
    /// </summary>
    void SetStay()
    {
        gameObject.layer = stayLayer;
        if (colliders != null)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].gameObject.layer = stayLayer;
            }
        }

        stay = true;
        terrainGenerator.activeColumns.setStay(this);
        terrainGenerator.activeCubeCount--;
        // Update stops running here; init or setting fadeout re-enables the component.
        enabled = false;
    }

    public void resetPosition()
    {
        var pos = transform.position;
        pos.y = destinationY;
        transform.position = pos;
        if (!stay)
        {
            SetStay();
        }
        // Ends any fade and zeroes the SmoothDamp velocity, so a later fade starts from rest.
        fadeout = false;
        velocity = 0f;
    }


    private void calculatePosition()
    {
        float desiredPos = -1;
        foreach (Transform block in blocks)
        {
            if (Physics.Raycast(block.transform.position + block.transform.rotation * new Vector3(Level.Instance.radius, 0, 0), -Vector3.up, out RaycastHit hit, 100f, (int) Level.Instance.stayCubes))
            {
                float dist = hit.distance;
                desiredPos = desiredPos != -1 ? Mathf.Min(dist, desiredPos) : dist;
            }
        }

        destinationY = Mathf.RoundToInt((transform.position.y - desiredPos));
        initDistance = desiredPos;
    }

    /// <summary>
    /// The blocks are hidden and unparented, and the handler is marked staying, deactivated and
    /// removed from activeColumns. Its part is cleared before the terrain is rescanned and
    /// OnCubeDestroyed is raised.
    /// </summary>
    [AdvancedInspector.Inspect]
    public void delete()
    {
        if (passed)
        {
            Debug.LogError("Can't delete passed part");
            return;
        }

        for (int i = 0; i < this.blocks.Length; i++)
        {
            blocks[i].gameObject.SetActive(false);
            blocks[i].parent = null;
        }

        stay = true;
        CubeToParticles.Instance.replaceHandler(
            this);
        gameObject.SetActive(false);
        terrainGenerator.activeColumns.destroy(this);
        part = null;
        terrainGenerator.ScanTerrain();
        terrainGenerator.OnCubeDestroyed.Invoke();
    }

    /// <summary>
    /// The mesh collider is changed only while terrainGenerator.meshCollider is set.
    /// </summary>
    public void SetTrigger(bool isTrigger)
    {
        if (colliders != null)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].isTrigger = isTrigger;
            }
        }

        if (collider != null && terrainGenerator.meshCollider)
        {
            collider.isTrigger = isTrigger;
        }
    }

    /// <summary>
    /// sharedMaterial swaps the material reference on each block's renderer without creating a copy
    /// per renderer.
    /// </summary>
    public void setMaterial(Material material)
    {
        for (int i = 0; i < blocks.Length; i++)
        {
            blocks[i].GetComponent<Renderer>().sharedMaterial = material;
        }
    }

    public void touch()
    {
        touch(true);
    }
    /// <summary>
    /// Only falling pieces react, and only after the tutorial is done. A direct touch also reaches,
    /// for each column in activeFallings that contains this piece, the piece returned by Peek when
    /// it is a different piece. Those pieces get checkUnder false, so the chain stops after one
    /// step.
    /// </summary>
    public void touch(bool checkUnder = true)
    {
        if (!stay && Level.Instance.GetComponent<TutorialManager>().tutorialDone)
        {
            speedMultiplicator = 10;
            if (checkUnder)
            {
                if (PartTrail.Exists)
                {
                    PartTrail.Instance.EnableOnPart(this);
                }
                LevelOperations.Instance.call(new PartTouched(this));
                var columns = terrainGenerator.activeColumns.activeFallings;
                for (int i = 0; i < columns.Length; i++)
                {
                    var h = columns[i].Peek();
                    if (columns[i].Contains(this) && h != this && h  != null)
                    {
                        h.touch(false);
                    }
                }
            }
        }
    }

    public bool fadeout
    {
        get => _fadeout;
        set
        {
            // Turning the fade on re-enables the component, so Update runs even for a resting
            // piece.
            if (value)
            {
                enabled = true;
                // A new fade rises from where it starts, not from where an earlier one began.
                if (!_fadeout)
                {
                    originalY = -1f;
                }
            }

            _fadeout = value;
        }
    }

    public void OnDrawGizmos()
    {
        // delete sets stay before clearing part, so this loop is skipped for deleted pieces.
        // Yellow marks a falling piece and red marks a passed one.
        if (!stay)
        {
            Gizmos.color = Color.yellow;
            if (passed)
            {
                Gizmos.color = Color.red;
            }


            for (int i = 0; i < part.vectors[rotation].Length; i++)
            {
                Vector2 vec = part.vectors[rotation][i];
                drawCube(Mathf.RoundToInt(position + vec.x), transform.position.y + vec.y);
            }
        }
    }


    /// <summary>
    /// Outlines a one-unit-high face spanning the step's angle plus and minus half of angleStep, at
    /// the given height.
    /// </summary>
    public static void drawCube(int step, float height)
    {
        var one = CollisionResolver.toWorldPos(CollisionResolver.getPositionAngle(step) -
                                               Level.Instance.angleStep / 2, height);

        var anotherOne = CollisionResolver.toWorldPos(CollisionResolver.getPositionAngle(step) +
                                                      Level.Instance.angleStep / 2, height);

        Vector3 up = new Vector3(0, 1, 0);
        var upAnotherOne = anotherOne + up;

        var upOne = one + up;

        Gizmos.DrawLine(one, anotherOne);
        Gizmos.DrawLine(upAnotherOne, anotherOne);
        Gizmos.DrawLine(upAnotherOne, upOne);
        Gizmos.DrawLine(one, upOne);
    }
}
