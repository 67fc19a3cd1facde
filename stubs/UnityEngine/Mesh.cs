// Stand-in for the Unity engine's Mesh and CombineInstance: a mesh holds its arrays (handed out as copies,
// as the engine does) and combines meshes for real. It keeps no bounds, as nothing reads them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity's CombineInstance also carries subMeshIndex and lightmap scale-offset fields; this one
    /// carries only a mesh and a matrix.
    /// </summary>
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Vector2[] m_UV = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[] m_Triangles = new int[0];

        static T[] Copy<T>(T[] array) { return array == null ? new T[0] : (T[])array.Clone(); }

        public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_UV); } set { m_UV = Copy(value); } }
        public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
        /// <summary>
        /// Unity logs an error and refuses triangles that index past the vertex count; this setter
        /// stores any indices unchecked.
        /// </summary>
        public int[] triangles { get { return Copy(m_Triangles); } set { m_Triangles = Copy(value); } }

        public int vertexCount { get { return m_Vertices.Length; } }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Tangents = new Vector4[0];
            m_UV = new Vector2[0];
            m_Colors = new Color[0];
            m_Triangles = new int[0];
        }

        /// <summary>Does nothing: the stand-in keeps no bounds.</summary>
        public void RecalculateBounds() { }

        /// <summary>Puts the meshes' vertices (through each instance's matrix) and triangles into this mesh.
        /// Normals, tangents, uvs and colours are kept when every mesh has them.</summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            var parts = combine.Where(ci => ci.mesh != null).ToArray();
            var v = new List<Vector3>();
            var n = new List<Vector3>();
            var t = new List<Vector4>();
            var uvs = new List<Vector2>();
            var c = new List<Color>();
            var tris = new List<int>();
            bool withNormals = parts.All(p => p.mesh.m_Normals.Length == p.mesh.m_Vertices.Length);
            bool withTangents = parts.All(p => p.mesh.m_Tangents.Length == p.mesh.m_Vertices.Length);
            bool withUV = parts.All(p => p.mesh.m_UV.Length == p.mesh.m_Vertices.Length);
            bool withColors = parts.All(p => p.mesh.m_Colors.Length == p.mesh.m_Vertices.Length);
            foreach (var part in parts)
            {
                var m = part.mesh;
                var matrix = part.transform;
                int offset = v.Count;
                foreach (var p in m.m_Vertices) v.Add(matrix.MultiplyPoint3x4(p));
                if (withNormals) foreach (var p in m.m_Normals) n.Add(matrix.MultiplyVector(p).normalized);
                if (withTangents)
                    foreach (var p in m.m_Tangents)
                    {
                        var d = matrix.MultiplyVector(new Vector3(p.x, p.y, p.z)).normalized;
                        t.Add(new Vector4(d.x, d.y, d.z, p.w));
                    }
                if (withUV) uvs.AddRange(m.m_UV);
                if (withColors) c.AddRange(m.m_Colors);
                tris.AddRange(m.m_Triangles.Select(i => i + offset));
            }
            m_Vertices = v.ToArray();
            m_Normals = n.ToArray();
            m_Tangents = t.ToArray();
            m_UV = uvs.ToArray();
            m_Colors = c.ToArray();
            m_Triangles = tris.ToArray();
        }
    }
}
