// Stand-in for the Unity engine's Animator (a store of parameters and of the state that Play/CrossFade set;
// no clips are played, so root motion is zero; a cross-fade is a timed transition; the behaviours on the
// controller's states hear of the state's start and of each frame in it) and the legacy Animation component.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }

    public enum AvatarTarget { Root = 0, Body = 1, LeftFoot = 2, RightFoot = 3, LeftHand = 4, RightHand = 5 }

    public enum HumanBodyBones
    {
        Hips = 0, LeftUpperLeg = 1, RightUpperLeg = 2, LeftLowerLeg = 3, RightLowerLeg = 4, LeftFoot = 5, RightFoot = 6,
        Spine = 7, Chest = 8, Neck = 9, Head = 10, LeftShoulder = 11, RightShoulder = 12, LeftUpperArm = 13, RightUpperArm = 14,
        LeftLowerArm = 15, RightLowerArm = 16, LeftHand = 17, RightHand = 18, LeftToes = 19, RightToes = 20,
        LeftEye = 21, RightEye = 22, Jaw = 23, UpperChest = 54, LastBone = 55
    }

    /// <summary>The animator controller asset. The stand-in's controller has no state graph: an Animator that
    /// gets it starts in <see cref="defaultState"/> (set by whoever builds the scene) and changes state only
    /// through Play and CrossFade.</summary>
    public class RuntimeAnimatorController : Object
    {
        public string defaultState = string.Empty;

        /// <summary>The state machine behaviours on the controller's states, by state name; the animators that use the
        /// controller share them.</summary>
        public readonly Dictionary<string, StateMachineBehaviour[]> behaviours = new Dictionary<string, StateMachineBehaviour[]>();
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int fullPathHash, int shortNameHash, float normalizedTime, float length)
        {
            this.fullPathHash = fullPathHash;
            this.shortNameHash = shortNameHash;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        public int fullPathHash { get; private set; }
        public int shortNameHash { get; private set; }
        public float normalizedTime { get; private set; }
        public float length { get; private set; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public class Animator : Behaviour
    {
        /// <summary>Every state has this length in seconds, as no clips are played.</summary>
        internal const float StateLength = 1f;

        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        internal static readonly List<Animator> all = new List<Animator>();

        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        readonly Dictionary<int, State> states = new Dictionary<int, State>();
        RuntimeAnimatorController controller;

        class State
        {
            public int fullPathHash, shortNameHash;
            public float time;
            /// <summary>The state a cross-fade leads to (0 when none runs), its length and the time it has run.</summary>
            public int next;
            public float fade, faded, offset;
        }

        public Animator() { all.Add(this); }

        /// <summary>A stable 32-bit FNV-1a hash of the name. The names seen are kept, so that a state asked for
        /// by hash is known by its short name and full path too.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                lock (names) names[(int)hash] = name;
                return (int)hash;
            }
        }

        public float speed { get; set; } = 1f;

        /// <summary>No target matching runs without clips.</summary>
        public bool isMatchingTarget { get { return false; } }

        /// <summary>No clips move the body, so the root motion of a frame is zero.</summary>
        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public Quaternion deltaRotation { get { return Quaternion.identity; } }

        /// <summary>With no skeleton posed by clips, the body's centre is the object's position.</summary>
        public Vector3 bodyPosition { get { return transform.position; } }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                if (controller == value) return;
                controller = value;
                states.Clear();
            }
        }

        // Parameters.

        T Get<T>(int id)
        {
            object value;
            return parameters.TryGetValue(id, out value) && value is T ? (T)value : default(T);
        }

        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { parameters[id] = value; }
        public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
        public bool GetBool(int id) { return Get<bool>(id); }

        public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { parameters[id] = value; }

        public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
        public float GetFloat(int id) { return Get<float>(id); }

        public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { parameters[id] = value; }
        public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
        public int GetInteger(int id) { return Get<int>(id); }

        /// <summary>A trigger stays set until ResetTrigger, as there are no transitions to use it up.</summary>
        public void SetTrigger(string name) { parameters[StringToHash(name)] = true; }
        public void SetTrigger(int id) { parameters[id] = true; }
        public void ResetTrigger(string name) { parameters[StringToHash(name)] = false; }
        public void ResetTrigger(int id) { parameters[id] = false; }

        // States.

        /// <summary>The layer's current state; a layer starts in its controller's default state.</summary>
        State Layer(int layer)
        {
            if (layer < 0) layer = 0;
            State state;
            if (states.TryGetValue(layer, out state)) return state;
            states[layer] = state = new State();
            if (controller != null && !string.IsNullOrEmpty(controller.defaultState)) Play(controller.defaultState, layer, 0f);
            return state;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        /// <summary>Makes the state the layer's current one, from the start unless a time is given.</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var state = Layer(layer);
            bool same = state.fullPathHash == stateNameHash || state.shortNameHash == stateNameHash;
            state.next = 0;
            string name;
            bool known;
            lock (names) known = names.TryGetValue(stateNameHash, out name);
            if (known)
            {
                int dot = name.LastIndexOf('.');
                state.shortNameHash = dot >= 0 ? StringToHash(name.Substring(dot + 1)) : stateNameHash;
                state.fullPathHash = dot >= 0 ? stateNameHash : StringToHash("Base Layer." + name);
            }
            else state.fullPathHash = state.shortNameHash = stateNameHash;
            if (!float.IsNegativeInfinity(normalizedTime)) state.time = normalizedTime * StateLength;
            else if (!same) state.time = 0f;
            if (!same) Tell(state, layer < 0 ? 0 : layer, true);
        }

        /// <summary>Calls OnStateEnter or OnStateUpdate on the behaviours of the layer's current state; an exception
        /// is logged, as the engine does.</summary>
        void Tell(State state, int layer, bool enter)
        {
            string name;
            StateMachineBehaviour[] behaviours;
            lock (names) if (!names.TryGetValue(state.shortNameHash, out name)) return;
            if (controller == null || !controller.behaviours.TryGetValue(name, out behaviours)) return;
            var info = new AnimatorStateInfo(state.fullPathHash, state.shortNameHash, state.time / StateLength, StateLength);
            foreach (var behaviour in behaviours)
            {
                try
                {
                    if (enter) behaviour.OnStateEnter(this, info, layer);
                    else behaviour.OnStateUpdate(this, info, layer);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>A cross-fade is a transition of that share of a state's length: the layer is in transition
        /// until it has run, then the state is the current one. With no length it goes to the state at once.</summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            CrossFade(StringToHash(stateName), normalizedTransitionDuration, layer, normalizedTimeOffset);
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            float offset = float.IsNegativeInfinity(normalizedTimeOffset) ? 0f : normalizedTimeOffset;
            if (normalizedTransitionDuration <= 0f)
            {
                Play(stateHashName, layer, offset);
                return;
            }
            var state = Layer(layer);
            state.next = stateHashName;
            state.fade = normalizedTransitionDuration * StateLength;
            state.faded = 0f;
            state.offset = offset;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var state = Layer(layerIndex);
            return new AnimatorStateInfo(state.fullPathHash, state.shortNameHash, state.time / StateLength, StateLength);
        }

        /// <summary>The state the running transition leads to; none outside a transition.</summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            var state = Layer(layerIndex);
            if (state.next == 0) return new AnimatorStateInfo();
            string name;
            lock (names) if (!names.TryGetValue(state.next, out name)) name = null;
            int dot = name == null ? -1 : name.LastIndexOf('.');
            int shortHash = dot >= 0 ? StringToHash(name.Substring(dot + 1)) : state.next;
            int fullHash = dot >= 0 || name == null ? state.next : StringToHash("Base Layer." + name);
            return new AnimatorStateInfo(fullHash, shortHash, state.offset + state.faded / StateLength, StateLength);
        }

        public bool IsInTransition(int layerIndex) { return Layer(layerIndex).next != 0; }

        /// <summary>No clips are played.</summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }

        public void InterruptMatchTarget(bool completeMatch) { }

        // Bones and IK.

        /// <summary>The descendant named after the bone ("LeftFoot", or a rig name ending in it), or null.</summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            var bone = humanBoneId.ToString();
            return FindBone(transform, bone);
        }

        static Transform FindBone(Transform parent, string bone)
        {
            foreach (var child in parent.children)
                if (child.name == bone) return child;
            foreach (var child in parent.children)
            {
                if (child.name.EndsWith(bone) && !char.IsLetterOrDigit(child.name[child.name.Length - bone.Length - 1])) return child;
                var found = FindBone(child, bone);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>No pose is solved, so IK goals and weights are taken and dropped.</summary>
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }

        /// <summary>The animation pass of a frame, between Update and LateUpdate: each active animator with a
        /// controller moves its states on by the frame's time, then calls OnAnimatorMove and OnAnimatorIK(0) on the
        /// scripts of its GameObject.</summary>
        internal static void Animate()
        {
            all.RemoveAll(a => a.destroyed);
            foreach (var animator in all.ToArray())
            {
                if (animator.destroyed || !animator.isActiveAndEnabled || animator.controller == null) continue;
                foreach (var layer in new List<KeyValuePair<int, State>>(animator.states))
                {
                    var state = layer.Value;
                    state.time += Time.deltaTime * animator.speed;
                    if (state.next == 0) continue;
                    state.faded += Time.deltaTime * animator.speed;
                    if (state.faded < state.fade) continue;
                    int next = state.next;
                    state.next = 0;
                    animator.Play(next, layer.Key, state.offset + state.faded / StateLength);
                }
                foreach (var layer in new List<KeyValuePair<int, State>>(animator.states)) animator.Tell(layer.Value, layer.Key, false);
                foreach (var script in animator.gameObject.GetComponents<MonoBehaviour>())
                    if (!script.destroyed && script.isActiveAndEnabled) Messages.Send(script, "OnAnimatorMove");
                foreach (var script in animator.gameObject.GetComponents<MonoBehaviour>())
                    if (!script.destroyed && script.isActiveAndEnabled) Messages.Send(script, "OnAnimatorIK", 0);
            }
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AnimationEvent
    {
        public string functionName { get; set; } = string.Empty;
        public string stringParameter { get; set; } = string.Empty;
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public class AnimationState
    {
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float length { get; internal set; }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
    }

    /// <summary>The legacy animation component: it keeps its clips' states and plays nothing.</summary>
    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get; set; }

        /// <summary>Adds a clip under a name, as a scene's animation list does.</summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            states[newName] = new AnimationState { name = newName, clip = clip, length = clip.length };
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (states.TryGetValue(name, out state)) return state;
                if (clip == null || clip.name != name) return null;
                return states[name] = new AnimationState { name = name, clip = clip, length = clip.length };
            }
        }

        public void Stop() { }

        public bool Play() { return clip != null && Play(clip.name); }

        public bool Play(string animation) { return this[animation] != null; }

        /// <summary>A copy of the clip's state for the queued play, as the engine makes.</summary>
        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers)
        {
            var state = this[animation];
            if (state == null) return null;
            return new AnimationState { name = state.name + " - Queued Clone", clip = state.clip, length = state.length, speed = state.speed };
        }
    }
}
