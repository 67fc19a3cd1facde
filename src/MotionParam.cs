/*
 * Wraps an Animator and caches the bool, int and float parameters it sets, keyed by
 * Animator.StringToHash. A Set call reaches the Animator only when the value changes, and for
 * floats only when it changes by more than 0.01. The hash fields name the parameters, and initDict
 * seeds each cache with the type's default for a fixed list of them; bind rebuilds the caches for
 * each Animator. Triggers and getters always go straight to the Animator. The nested Value types
 * record one parameter assignment, stamped with GlobalReplay.time, and apply it later through set.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MotionParam
{
    /// <summary>
    /// Each subclass constructor stamps time with GlobalReplay.time. set writes the stored value to
    /// the given Animator under hash.
    /// </summary>
    public abstract class Value
    {
        public float time;
        public int hash;
        public abstract void set(Animator animator);
    }

    public class BoolValue : Value
    {
        public bool value;
        public BoolValue(int hash, bool value)
        {
            this.hash = hash;
            this.value = value;
            time = GlobalReplay.time;
        }
        public override void set(Animator animator)
        {
            animator.SetBool(hash, value);
            Debug.LogFormat("AUTO MP: set bool {0} to {1}", hash, value);
        }
    }

    public class TriggerValue : Value
    {
        public bool value;
        public TriggerValue(int hash, bool value)
        {
            this.hash = hash;
            this.value = value;
            time = GlobalReplay.time;
        }
        /// <summary>
        /// A false value resets the trigger rather than firing it.
        /// </summary>
        public override void set(Animator animator)
        {
            if (value)
            {
                animator.SetTrigger(hash);
            }
            else
            {
                animator.ResetTrigger(hash);
            }
            Debug.LogFormat("AUTO MP: set trigger {0} to {1}", hash, value);
        }
    }

    public class IntValue : Value
    {
        public int value;
        public IntValue(int hash, int value)
        {
            this.hash = hash;
            this.value = value;
            time = GlobalReplay.time;
        }
        public override void set(Animator animator)
        {
            animator.SetInteger(hash, value);
            Debug.LogFormat("AUTO MP: set int {0} to {1}", hash, value);
        }
    }

    public class FloatValue : Value
    {
        public float value;
        public FloatValue(int hash, float value)
        {
            this.hash = hash;
            this.value = value;
            time = GlobalReplay.time;
        }
        public override void set(Animator animator)
        {
            animator.SetFloat(hash, value);
        }
    }

    /// <summary>
    /// When false, every Set call writes straight to the Animator and leaves the caches untouched,
    /// so after re-enabling a cache can disagree with the Animator. For example, SetBool(h, true)
    /// while disabled followed by SetBool(h, false) while enabled finds false cached, skips the
    /// write and leaves the Animator at true.
    /// </summary>
    public bool enabled = true;
    public List<Value> history = new List<Value>();
    Animator animator;
    /// <summary>
    /// Hold the last values forwarded for each parameter hash, one map per type; only hashes seeded
    /// by initDict are present.
    /// </summary>
    Dictionary<int, bool> boolValues;
    Dictionary<int, int> intValues;
    Dictionary<int, float> floatValues;
    /// <summary>
    /// Precomputed hashes of Animator parameter names, used as keys by callers and by the caches.
    /// </summary>
    public int speed = Animator.StringToHash("speed");
    public int realSpeed = Animator.StringToHash("realSpeed");
    public int distance = Animator.StringToHash("distance");
    public int distanceBack = Animator.StringToHash("distanceBack");
    public int distanceEdge = Animator.StringToHash("distanceEdge");
    public int gesture = Animator.StringToHash("gesture");
    public int drawingGesture = Animator.StringToHash("drawingGesture");
    public int gesture1 = Animator.StringToHash("gesture1");
    public int gesture2 = Animator.StringToHash("gesture2");
    public int newgesture = Animator.StringToHash("newgesture");
    public int terrainPlayer = Animator.StringToHash("terrainPlayer");
    public int terrainB0 = Animator.StringToHash("terrainB0");
    public int terrainB1 = Animator.StringToHash("terrainB1");
    public int terrainB2 = Animator.StringToHash("terrainB2");
    public int fall0 = Animator.StringToHash("fall0");
    public int terrain0 = Animator.StringToHash("terrain0");
    public int terrain1 = Animator.StringToHash("terrain1");
    public int terrain2 = Animator.StringToHash("terrain2");
    public int terrain3 = Animator.StringToHash("terrain3");
    public int terrain4 = Animator.StringToHash("terrain4");
    public int ground = Animator.StringToHash("ground");
    public int groundPivot = Animator.StringToHash("groundPivot");
    public int turn = Animator.StringToHash("turn");
    public int fallingTime = Animator.StringToHash("fallingTime");
    public int fall = Animator.StringToHash("fall");
    public int deltaY = Animator.StringToHash("deltaY");
    public int stepPosition = Animator.StringToHash("stepPosition");
    public int jump = Animator.StringToHash("jump");
    public int jumpLength = Animator.StringToHash("jumpLength");
    public int jumpState = Animator.StringToHash("jumpState");
    public int jumpDestination = Animator.StringToHash("jumpDestination");
    public int footsOrder = Animator.StringToHash("footsOrder");
    public int terrainMacro = Animator.StringToHash("terrainMacro");
    public int cornerCrash = Animator.StringToHash("cornerCrash");
    public int cornerFall = Animator.StringToHash("cornerFall");
    public int stayFootGround = Animator.StringToHash("stayFootGround");
    public int betterRoll = Animator.StringToHash("betterRoll");
    public int stay = Animator.StringToHash("stay");
    public int universal1 = Animator.StringToHash("universal1");
    public int universal2 = Animator.StringToHash("universal2");
    /// <summary>
    /// Indexed 0 to 10; like terrainMacro, these hashes are not seeded into the caches.
    /// </summary>
    public int[] purchase = 
    {
        Animator.StringToHash("purchase0"),
        Animator.StringToHash("purchase1"),
        Animator.StringToHash("purchase2"),
        Animator.StringToHash("purchase3"),
        Animator.StringToHash("purchase4"),
        Animator.StringToHash("purchase5"),
        Animator.StringToHash("purchase6"),
        Animator.StringToHash("purchase7"),
        Animator.StringToHash("purchase8"),
        Animator.StringToHash("purchase9"),
        Animator.StringToHash("purchase10")
    };
    /// <summary>
    /// Set to true when bound to the Animator on Level.Instance.player; bind never clears it.
    /// </summary>
    bool playerMotion;

    public MotionParam(Animator anim)
    {
        bind(anim);
    }

    /// <summary>
    /// Rebinding discards all cached values, so the next Set of each parameter is compared against
    /// the type default again.
    /// </summary>
    public void bind(Animator anim)
    {
        animator = anim;
        initDict(ref boolValues);
        initDict(ref intValues);
        initDict(ref floatValues);
        if (anim.gameObject == Level.Instance.player)
        {
            playerMotion = true;
        }
    }

    public void SetBool(int hash, bool value)
    {
        if (!enabled)
        {
            animator.SetBool(hash, value);
            return;
        }
        // Requires the hash to be seeded, since the indexer throws KeyNotFoundException otherwise.
        // Because the caches start at default, a first SetBool(h, false) is skipped and never
        // reaches the Animator.
        if (boolValues[hash] != value && enabled)
        {
            animator.SetBool(hash, value);
            boolValues[hash] = value;
        }
    }

    public void SetFloat(int hash, float value)
    {
        if (!enabled)
        {
            animator.SetFloat(hash, value);
            return;
        }
        float v = floatValues[hash];
        // Forwards only when value lies outside v ± 0.01: with 1.0 cached, 1.005 is skipped and
        // 1.02 is sent. The comparison is always against the last sent value, so a slow drift is
        // sent once it totals more than 0.01.
        if (v - 0.01f > value || v + 0.01f < value)
        {
            if (enabled)
            {
                animator.SetFloat(hash, value);
                floatValues[hash] = value;
            }
        }
    }

    public void SetInteger(int hash, int value)
    {
        if (!enabled)
        {
            animator.SetInteger(hash, value);
            return;
        }
        if (intValues[hash] != value && enabled)
        {
            animator.SetInteger(hash, value);
            intValues[hash] = value;
        }
    }

    /// <summary>
    /// Triggers are not cached, so every call reaches the Animator.
    /// </summary>
    public void SetTrigger(int hash)
    {
        animator.SetTrigger(hash);
    }

    public void ResetTrigger(int hash)
    {
        animator.ResetTrigger(hash);
    }

    /// <summary>
    /// Getters read the Animator itself, not the caches, so they reflect pass-through writes made
    /// while disabled.
    /// </summary>
    public bool GetBool(int hash)
    {
        return animator.GetBool(hash);
    }

    public int GetInteger(int hash)
    {
        return animator.GetInteger(hash);
    }

    /// <summary>
    /// Replaces d with a fresh map holding default(T) for each listed hash, the same set for all
    /// three types; Add throws if two listed names hash alike.
    /// </summary>
    public void initDict<T>(ref Dictionary<int, T> d)
    {
        d = new Dictionary<int, T>();
        d.Add(speed, default(T));
        d.Add(realSpeed, default(T));
        d.Add(distance, default(T));
        d.Add(distanceEdge, default(T));
        d.Add(distanceBack, default(T));
        d.Add(gesture, default(T));
        d.Add(drawingGesture, default(T));
        d.Add(gesture1, default(T));
        d.Add(gesture2, default(T));
        d.Add(newgesture, default(T));
        d.Add(terrain0, default(T));
        d.Add(terrain1, default(T));
        d.Add(terrain2, default(T));
        d.Add(terrain3, default(T));
        d.Add(terrain4, default(T));
        d.Add(terrainPlayer, default(T));
        d.Add(terrainB0, default(T));
        d.Add(terrainB1, default(T));
        d.Add(terrainB2, default(T));
        d.Add(fall0, default(T));
        d.Add(ground, default(T));
        d.Add(groundPivot, default(T));
        d.Add(turn, default(T));
        d.Add(fallingTime, default(T));
        d.Add(fall, default(T));
        d.Add(deltaY, default(T));
        d.Add(stepPosition, default(T));
        d.Add(jump, default(T));
        d.Add(jumpLength, default(T));
        d.Add(jumpState, default(T));
        d.Add(jumpDestination, default(T));
        d.Add(footsOrder, default(T));
        d.Add(cornerCrash, default(T));
        d.Add(cornerFall, default(T));
        d.Add(stayFootGround, default(T));
        d.Add(betterRoll, default(T));
        d.Add(stay, default(T));
        d.Add(universal1, default(T));
        d.Add(universal2, default(T));
    }
}
