/*
 * Serializable pairs that bind a mesh to a quality level or to a scene name, plus SceneBasedMesh,
 * which picks its MeshFilter's mesh by the active scene's name each time it is enabled.
 */
using System;
using UnityEngine;

namespace Quality
{
    [System.Serializable]
    public class QualityMesh
    {
        public int quality;
        public Mesh mesh;

        /// <summary>
        /// Labels the entry as its level and mesh name, or as a placeholder when no mesh is
        /// assigned.
        /// </summary>
        public override string ToString()
        {
            if (mesh != null)
            {
                return quality + " : " + mesh.name;
            }
            return quality + " : SELECT MESH ";
        }
    }

    [System.Serializable]
    public class SceneMesh
    {
        public string sceneName;
        public Mesh mesh;
    }

    [RequireComponent(typeof(MeshFilter))]
    public class SceneBasedMesh : MonoBehaviour
    {

        MeshFilter meshFilter;
        public SceneMesh[] meshes;
        public Mesh defaultMesh;

        public void Awake()
        {
            meshFilter = GetComponent<MeshFilter>();
        }

        public void OnEnable()
        {
            string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

            // The first entry whose name equals the active scene name wins, even if its mesh is
            // null. Without a match, defaultMesh is used only when it is set; otherwise the
            // current mesh stays.
            for (int i = 0; i < meshes.Length; i++)
            {
                if (meshes[i].sceneName.Equals(scene))
                {
                    meshFilter.sharedMesh = meshes[i].mesh;
                    return;
                }
            }
            if (defaultMesh != null)
            {
                meshFilter.sharedMesh = defaultMesh;
            }
        }

    }
}
