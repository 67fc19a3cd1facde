/*
 * Turns animation-event strings into terrain alignment targets for the character. An event calls
 * match(string), which only stores the string and enables the component; the next Update runs
 * matchAfterFrame and then disables the component again. matchAfterFrame parses the string into a
 * MatchData, cached by the string's hash. match(MatchData) then searches the steps around the
 * character's current step for terrain that meets the conditions, and writes a world position into
 * the data's result. A nonzero result is handed to MotionControl as a new Alignator.
 */
using UnityEngine;
using AdvancedInspector;
using PridaVia;
using Beldera;
using Beldera.Terrain;
using Beldera.JSONBase;
using System;
using System.Globalization;
using System.Collections.Generic;

/// <summary>
/// This class makes model matching terrain. Match data are cached for each match definition in first encounter.
/// Matching model <b>can</b> correct character after matching itself.
/// </summary>
[RequireComponent(typeof(MotionControl))]
public class Matcher : MonoBehaviour {
    /// <summary>
    /// Event string that testIt sends through the same deferred path an animation event takes.
    /// </summary>
    [Group("Debugging", "list", -9, 1f, 0.5f, 0.5f, 0.6f)]
    public string testString;

    private MotionControl mc;

    private PredictionCircleTerrainScanner ts;
    private CollisionResolver col;

    private TerrainMatcher tm;
    /// <summary>
    /// Parsed MatchData keyed by Animator.StringToHash of the whole event string, so only identical
    /// strings share an entry; the same flags in another order are parsed again. Entries are never
    /// removed while the component lives.
    /// </summary>
    private Dictionary<int, MatchData> cache = new Dictionary<int, MatchData>();

    /// <summary>
    /// The MatchData used by the last matchAfterFrame; it is the cached object itself, so its
    /// result is overwritten each time that entry is reused.
    /// </summary>
    [ReadOnly]
    public MatchData actualMatch;

    #region inspector
    [Inspect]
    [Group("Debugging", "list", -9, 1f, 0.5f, 0.5f, 0.6f)]
    public void testIt() {
        match(testString);
    }
    #endregion

    void Start()
    {
    }

    /// <summary>
    /// Each dependency is looked up only while still null, so re-enabling does not search again.
    /// MotionControl and the scanner must sit on this object, while the CollisionResolver is found
    /// anywhere in the scene; if any is missing the component logs and disables itself.
    /// </summary>
    void OnEnable() {
        if (mc == null)
            mc = GetComponent<MotionControl>();

        if (ts == null)
            ts = GetComponent<PredictionCircleTerrainScanner>();
        if (col == null)
            col = FindObjectOfType<CollisionResolver>();

        if (mc == null || ts == null || col == null) {
            CLogger.LogErrorFormat<Matcher>("<b>MATCHER:</b> Failed to init Matcher, some dependency is missing.");
            enabled = false;
        }
        tm = new TerrainMatcher(ts, col,mc);
    }

    #region Event receiver
    bool resolve = false;

    /// <summary>
    /// Hand-off from match(string) to Update; the string stays until the next event overwrites it.
    /// </summary>
    string matchFromEvent;
    bool eventMatch = false;


    /// <summary>
    /// Animation Event handler. The match is resolved in the next Update.
    /// </summary>
    /// <param name="values">Values.</param>
    public virtual void match(string values) {
        // Debug
        if (Debug.isDebugBuild)
            CLogger.LogFormat<Matcher>("Match received \nstate: {0} \ndata: {1}\n ", Singleton<AnimatorStateSniffer, DestroyOnLoad>.Instance.hash2name[mc.animator.GetCurrentAnimatorStateInfo(0).shortNameHash], values);
        // Enabling lets Update run, and Update switches the component off again after handling
        // this one event.
        base.enabled = true;
        matchFromEvent = values;
        eventMatch = true;
    }

    void Update() {
        if (eventMatch) {
            matchAfterFrame(matchFromEvent);
            /*Disable script from update to optimize. Also - when disabled, it can't proceed event again,
             * avoiding double event.*/
            enabled = false;
            eventMatch = false;
        }
    }
    /// <summary>
    /// Parsed form of one event string. result stays zero until a search succeeds, so zero also
    /// means not found; weightMask defaults to all three axes and is narrowed by VERT or HOR.
    /// </summary>
    [System.Serializable]
    public class MatchData {
        public AvatarTarget target;
        public float time;
        public TerrainCondition[] terrain;
        public float alignPosition;
        public bool forceHeight;
        public float offset;
        public bool collisionCheck;
        public bool invertPriority;
        public int maxTestDistance;

        public Vector3 result = Vector3.zero;
        public Vector3 weightMask = Vector3.one;
    }

    /// <summary>
    /// Default search radius in steps, copied into a MatchData only when it is first parsed; a
    /// distance= flag overrides it, and later edits do not reach cached entries.
    /// </summary>
    public int maxTestDistance = 5;

    public void matchAfterFrame(string values) {
        // During a transition the current clip is the outgoing one; if that clip itself carries a
        // match event with this exact string, the event is treated as coming from the ending
        // animation and dropped.
        if (mc.animator.IsInTransition(0)) {
            foreach (AnimatorClipInfo clipinfo in mc.animator.GetCurrentAnimatorClipInfo(0)) {
                foreach (AnimationEvent anim in clipinfo.clip.events) {
                    if (anim.functionName.Equals("match") && anim.stringParameter.Equals(values)) {
                        CLogger.LogWarningFormat<Matcher>("Ignoring match from ending animation {1} ({0})", values, clipinfo.clip.name);
                        return;
                    }
                }
            }
        }

        // A scanner cache built for another state only produces a warning; matching still proceeds
        // on that terrain.
        if (ts.cachedOnStateHash != mc.actualState) {
            CLogger.LogWarning<Matcher>("old cached terrain, update before resolving");
        }
        String[] v = values.Split(';');
        //[Target];[Time];[TerrainCondition];[AlignPosition];[Flags...]

        // used for dictionary should keep same
        int target_value_hash = Animator.StringToHash(values);

        // Parsing happens only on a cache miss, and fewer than four fields is rejected before
        // anything is cached. A malformed number in the time, align position, of= or distance=
        // field makes Parse throw rather than log. For example "LF;0.2;…;1.5;VERT;CC" gives
        // LeftFoot, time 0.2, alignPosition 1.5, a vertical-only mask and collision check on.
        if (!cache.ContainsKey(target_value_hash)) {
            if (v.Length < 4) {
                CLogger.LogErrorFormat<Matcher>("<b>MATCHER:</b> Wrong number of args. Format: [target];[duration];[terrain];[distance](;[flags]|optional)");
                return;
            }

            actualMatch = new MatchData();
            // Fist argument: TARGET
            switch (v[0]) {
                case "LF":
                    actualMatch.target = AvatarTarget.LeftFoot;
                    break;
                case "RF":
                    actualMatch.target = AvatarTarget.RightFoot;
                    break;
                case "LH":
                    actualMatch.target = AvatarTarget.LeftHand;
                    break;
                case "RH":
                    actualMatch.target = AvatarTarget.RightHand;
                    break;
                case "ROOT":
                    actualMatch.target = AvatarTarget.Root;
                    break;
                default: {
                        CLogger.LogErrorFormat<Matcher>("<b>MATCHER:</b> 1st arg must be one of these: LF,RF,LH,RH,ROOT");
                        return;
                    }
            }
            // Second argument: TIME
            actualMatch.time = float.Parse(v[1], CultureInfo.InvariantCulture);
            // Fourth argument: ALIGN POSITION
            actualMatch.alignPosition = float.Parse(v[3], CultureInfo.InvariantCulture);
            // Third argument: TERRAIN
            actualMatch.terrain = TerrainMatcher.parseTerrain(v[2]);

            actualMatch.collisionCheck = false;
            actualMatch.maxTestDistance = maxTestDistance;

            // OPTIONAL Arguments: FLAGS
            for (int i = 4; i < v.Length; i++) {
                if (v[i].Equals("VERT")) {
                    actualMatch.weightMask = Vector3.up;
                } else if (v[i].Equals("HOR")) {
                    actualMatch.weightMask = new Vector3(1, 0, 1);
                } else if (actualMatch.collisionCheck == false && v[i].Equals("CC")) {
                    actualMatch.collisionCheck = true;
                } else if (v[i].Contains("of=")) {
                    var f = v[i].Split('=')[1];

                    actualMatch.offset = float.Parse(f, CultureInfo.InvariantCulture);
                } else if (v[i].Contains("distance=")) {
                    var f = v[i].Split('=')[1];

                    actualMatch.maxTestDistance = int.Parse(f);
                } else if (v[i].Contains("FH"))
                    actualMatch.forceHeight = true;
                else if (v[i].Contains("INVERT"))
                    actualMatch.invertPriority = true;
            }
            cache[target_value_hash] = actualMatch;
        } else {
            actualMatch = cache[target_value_hash];
        }

        // The cached object is shared between calls, so the old result must be cleared here;
        // otherwise an empty terrain list, which makes match(MatchData) return without writing,
        // would reuse the previous position.
        actualMatch.result = Vector3.zero;
        match(actualMatch);

        if (actualMatch.result != Vector3.zero) {
            // The of= offset is added only here, so it raises or lowers the target without
            // affecting which step the search picks.
            mc.alignData = new Alignator(actualMatch.result + new Vector3(0, actualMatch.offset, 0), actualMatch.target, actualMatch.time, mc, actualMatch.weightMask, false, false, actualMatch.collisionCheck);
        } else {
            CLogger.LogWarningFormat<Matcher>("Terrain with condition {0} wasn't found. Correct condition or increase <b>Max Test Distance</b>. " +
            "Terrain while matcher was solved (playerpos={1}): {2}\n ", v[2], ts.playerPos, ts.predictedTerrainOnStateStart);
        }
    }

    private void log(params object[] data)
    {
        CLogger.LogFormat<Matcher>("Test terrain 1 =  (start: {0} + {4}*{5}, height reference:{1}, terrain condition: {2}, force height: {3})", data);
    }

    /// <summary>
    /// Do the match tasks with specified parameter definition. Use this if you don't want to wait for event.
    /// </summary>
    /// <param name="data">Data.</param>
    public void match(MatchData data) {
        // With no conditions there is nothing to search for, and result keeps the zero set by
        // matchAfterFrame.
        if (data.terrain.Length == 0)
        {
            return;
        }

        // The height reference comes from the terrain conditions unless FH forces the character's
        // current floor.
        int height_ref = (data.forceHeight == false) ? tm.refHeight(data.terrain) : mc.floor;

        int start = mc.stepCorrected;

        // float.MaxValue marks not found; after the loop any value under 1000 counts as a hit.
        float detectedPosition_angle = float.MaxValue;

        // dir is the signed step direction from MotionControl.Direction; over adds one to the hit
        // step unless moving left.
        int over = (mc.direction == MotionControl.Direction.Left) ? 0 : 1;
        int dir = (int)mc.direction;

        int i = 0;
        if (Debug.isDebugBuild)
            CLogger.Log<Matcher>(ObjectDumper.Dump(data));
        // Searches outward from the current step, testing ahead and then behind at each distance;
        // the behind test is skipped at distance zero so the start step is tested once. With start
        // 10, dir 1 and maxTestDistance 3 the order is 10, 11, 9, 12, 8; INVERT tests behind
        // first, giving 10, 9, 11, 8, 12. The first hit wins.
        for (int i2 = 0; i2 < data.maxTestDistance; i2++) {
            i = i2;
            if (data.invertPriority) {
                if (tm.testTerrain(start - dir * i2, height_ref, data.terrain, dir, data.forceHeight, true)) {
                    log(start, height_ref, ArrayUtils.Join(", ", data.terrain), data.forceHeight, dir, i2);
                    CLogger.LogFormat<Matcher>("test 2 true (i = {0}) invert", i2);
                    // The hit step plus over becomes an angle, moved on by half of one step's
                    // angular length.
                    detectedPosition_angle = CollisionResolver.getPositionAngle(start - dir * i2 + over) + 0.5f * CollisionResolver.lengthToAngle;
                    break;
                }
                if (i2 != 0 && tm.testTerrain(start + dir * i2, height_ref, data.terrain, dir, data.forceHeight, true)) {
                    detectedPosition_angle = CollisionResolver.getPositionAngle(start + dir * i2 + over) + 0.5f * CollisionResolver.lengthToAngle;
                    log(start, height_ref, ArrayUtils.Join(", ", data.terrain), data.forceHeight, (int)mc.direction, i2);
                    CLogger.LogFormat<Matcher>("test 1 true (i = {0}) invert", i2);
                    break;
                }
            } else {
                if (tm.testTerrain(start + dir * i2, height_ref, data.terrain, dir, data.forceHeight, true)) {
                    detectedPosition_angle = CollisionResolver.getPositionAngle(start + dir * i2 + over) + 0.5f * CollisionResolver.lengthToAngle;
                    log(start, height_ref, ArrayUtils.Join(", ", data.terrain), data.forceHeight, dir, i2);
                    CLogger.LogFormat<Matcher>("test 1 true (i = {0})", i2);
                    break;
                }
                if (i2 != 0 && tm.testTerrain(start - dir * i2, height_ref, data.terrain, dir, data.forceHeight, true)) {
                    log(start, height_ref, ArrayUtils.Join(", ", data.terrain), data.forceHeight, dir, i2);
                    CLogger.LogFormat<Matcher>("test 2 true (i = {0})", i2);
                    detectedPosition_angle = CollisionResolver.getPositionAngle(start - dir * i2 + over) + 0.5f * CollisionResolver.lengthToAngle;
                    break;
                }
            }
        }

        if (detectedPosition_angle < 1000) {
            // Shifts the hit angle by alignPosition step lengths opposite to dir. The step under
            // that angle selects the height from the terrain predicted at the state's start,
            // scaled by the level's block height.
            float targetPosition_angle = detectedPosition_angle - (int)mc.direction * data.alignPosition * CollisionResolver.lengthToAngle;
            int targetStart_step = CollisionResolver.getStep(targetPosition_angle);

            float targetPosition_height = ts.predictedTerrainOnStateStart[targetStart_step] * Singleton<Level, DestroyOnLoad>.Instance.blockHeight;

            data.result = CollisionResolver.toWorldPos(targetPosition_angle, targetPosition_height);
        } else {
            data.result = Vector3.zero;
        }
    }
    #endregion

}
