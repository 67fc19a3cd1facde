// Stand-in for the Unity engine's Scene handle. A scene's content is made by a builder that the host registers.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    internal class SceneData
    {
        static int nextHandle;
        internal readonly int handle = ++nextHandle;
        internal string name;
    }

    public struct Scene
    {
        readonly SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data == null ? null : data.name; } }

        public int handle { get { return data == null ? 0 : data.handle; } }

        /// <summary>
        /// Unity throws for a scene that is not loaded; this stub does no such check.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            var d = data;
            return GameObject.all.Where(go => go.sceneData == d && go.transform.parent == null).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object other) { return other is Scene && (Scene)other == this; }
        public override int GetHashCode() { return handle; }
    }

    public enum LoadSceneMode { Single, Additive }
}
