// Stand-in for the Unity engine's renderers and mesh filter: they hold their meshes and materials and draw
// nothing. As in the engine, `material` and `mesh` hand out the component's own copy, made on first use.
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        [System.NonSerialized] Material[] owned;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set
            {
                shared = value == null ? new Material[0] : (Material[])value.Clone();
                owned = null;
            }
        }

        /// <summary>The renderer's own copy of its first material.</summary>
        public Material material
        {
            get
            {
                if (owned == null)
                {
                    owned = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    shared = (Material[])owned.Clone();
                }
                return owned.Length > 0 ? owned[0] : null;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class MeshFilter : Component
    {
        [System.NonSerialized] Mesh owned;

        public Mesh sharedMesh { get; set; }

        /// <summary>The filter's own copy of its mesh, made on first use (an empty mesh when it has none).</summary>
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) sharedMesh = owned = new Mesh();
                if (owned != sharedMesh)
                {
                    owned = Object.Instantiate(sharedMesh);
                    owned.name = sharedMesh.name + " Instance";
                    sharedMesh = owned;
                }
                return owned;
            }
            set { sharedMesh = owned = value; }
        }
    }
}
