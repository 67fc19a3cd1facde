/*
 * Helpers that load prefabs from Resources, filtered by component, and make a copy of a mesh's
 * vertex data.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceUtils
{
    public ResourceUtils()
    {
    }

    public static List<GameObject> LoadPrefabsContaining<T>(string path) where T : Component
    {
        List<GameObject> prefabs = new List<GameObject>();
        Object[] loadedObjects = Resources.LoadAll(path, typeof(Object));
        foreach (Object loadedObj in loadedObjects) {
            if (loadedObj is GameObject) {
                GameObject prefab = loadedObj as GameObject;
                // GetComponent checks only the root object, so a prefab that has T only on a child
                // is skipped.
                if (prefab.GetComponent<T>() != null) {
                    prefabs.Add(prefab);
                }
            }
        }
        return prefabs;
    }

    public static Mesh copyMesh(Mesh mesh)
    {
        Mesh newMesh = new Mesh();
        // Vertices are assigned before triangles so that the triangle indices refer to vertices
        // that already exist.
        newMesh.vertices = mesh.vertices;
        newMesh.triangles = mesh.triangles;
        newMesh.uv = mesh.uv;
        newMesh.normals = mesh.normals;
        newMesh.colors = mesh.colors;
        newMesh.tangents = mesh.tangents;
        return newMesh;
    }
}
