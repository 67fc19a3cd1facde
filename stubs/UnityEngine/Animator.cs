// Stand-in for the Unity engine's Animator (a store of parameters; no clips are played) and Animation.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();

        /// <summary>A stable 32-bit FNV-1a hash of the name.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return (int)hash;
            }
        }

        public void SetTrigger(string name) { parameters[StringToHash(name)] = true; }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class AnimationState
    {
        public string name { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float length { get; internal set; }
    }

    /// <summary>The legacy animation component: it keeps its clip's state and the last clip asked to play.</summary>
    public class Animation : Behaviour
    {
        AnimationState state;

        public AnimationClip clip { get; set; }

        public bool isPlaying { get { return false; } }

        public AnimationState this[string name]
        {
            get
            {
                if (clip == null || clip.name != name) return null;
                if (state == null) state = new AnimationState { name = name, length = clip.length };
                return state;
            }
        }


        public bool Play(string animation)
        {
            return this[animation] != null;
        }
    }
}
