// Stand-in for the Unity engine's Animator and Animation; no clips are played.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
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
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get { return false; } }
    }
}
