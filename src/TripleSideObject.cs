/*
 * Builds and controls a three-part block made of a front mesh on the root object and separate top
 * and back child objects, each with its own renderer. Build creates the object hierarchy and wraps
 * it. The instance methods swap meshes or switch parts on and off. CombineMesh merges the matching
 * faces of several blocks into one TripleSideMesh, which updateMesh can later assign to a block.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using Random = UnityEngine.Random;

[Serializable]
public class TripleSideObject
{
    public Transform transform;
    public MeshFilter front;
    public MeshFilter top;
    public MeshFilter rear;
    public MeshRenderer frontR;
    public MeshRenderer topR;
    public MeshRenderer rearR;

    /// <summary>
    /// Renderers are taken from the same objects as the filters, so each filter must sit on an
    /// object that has a MeshRenderer, as Build ensures.
    /// </summary>
    public TripleSideObject(Transform tr, MeshFilter front, MeshFilter top, MeshFilter rear)
    {
        this.transform = tr;
        this.front = front;
        this.rear = rear;
        this.top = top;
        frontR = this.front.GetComponent<MeshRenderer>();
        topR = this.top.GetComponent<MeshRenderer>();
        rearR = this.rear.GetComponent<MeshRenderer>();
    }

    public void updateMesh(TripleSideMesh mesh)
    {
        this.top.sharedMesh = mesh.top;
        this.rear.sharedMesh = mesh.rear;
        this.front.sharedMesh = mesh.front;
    }

    /// <summary>
    /// The mesh arguments come in the order front, rear, top, while the constructor takes front,
    /// top, rear; Build passes them to the matching fields.
    /// </summary>
    public static TripleSideObject Build(TransformData position, Mesh front, Mesh rear, Mesh top, string name = "cube", bool instance = false)
    {
        GameObject cube = new GameObject(name);
        position.restore(cube.transform);
        var mr = cube.AddComponent<MeshRenderer>();
        var mf = cube.AddComponent<MeshFilter>();
        var topObject = new GameObject("top");
        var backObject = new GameObject("back");
        // Both children sit at the root's origin, so all three meshes share one pivot and
        // rotation.
        topObject.transform.parent = cube.transform;
        topObject.transform.localPosition = Vector3.zero;
        backObject.transform.parent = cube.transform;
        backObject.transform.localPosition = Vector3.zero;
        var topRenderer = topObject.AddComponent<MeshRenderer>();
        var rearRenderer = backObject.AddComponent<MeshRenderer>();
        var topFilter = topObject.AddComponent<MeshFilter>();
        var rearFilter = backObject.AddComponent<MeshFilter>();
        // With instance set, each part gets its own mesh copy, so later edits to one block's
        // geometry leave other blocks untouched; otherwise the meshes are shared.
        if (instance)
        {
            mf.mesh = UnityEngine.Object.Instantiate(front);
            topFilter.mesh = UnityEngine.Object.Instantiate(top);
            rearFilter.mesh = UnityEngine.Object.Instantiate(rear);
        }
        else
        {
            mf.sharedMesh = front;
            topFilter.sharedMesh = top;
            rearFilter.sharedMesh = rear;
        }
        
        // All three renderers share the first default material from the scene set.
        mr.sharedMaterial = SceneSet.Instance.defMaterial[0];
        topRenderer.sharedMaterial = SceneSet.Instance.defMaterial[0];
        rearRenderer.sharedMaterial = SceneSet.Instance.defMaterial[0];
        return new TripleSideObject(cube.transform, mf, topFilter, rearFilter);
    }

    /// <summary>
    /// Builds one combined mesh per face type. Each source face keeps only its block's rotation,
    /// with zero translation and unit scale, so all pieces are merged around a shared origin rather
    /// than at their world positions. For example, two blocks rotated 0° and 90° give a front mesh
    /// holding both fronts, one turned a quarter turn about that origin.
    /// </summary>
    public static TripleSideMesh CombineMesh(params TripleSideObject[] meshes)
    {
        var total = meshes.Length;
        var tps = new CombineInstance[total];
        var rear = new CombineInstance[total];
        var front = new CombineInstance[total];

        for (int i = 0; i < meshes.Length; i++)
        {
            tps[i].mesh = meshes[i].top.sharedMesh;
            tps[i].transform = Matrix4x4.TRS(Vector3.zero, meshes[i].transform.rotation,
                Vector3.one);
            front[i].mesh = meshes[i].front.sharedMesh;
            front[i].transform = Matrix4x4.TRS(Vector3.zero, meshes[i].transform.rotation,
                Vector3.one);
            rear[i].mesh = meshes[i].rear.sharedMesh;
            rear[i].transform = Matrix4x4.TRS(Vector3.zero, meshes[i].transform.rotation,
                Vector3.one);
        }

        Mesh front_ = new Mesh();
        front_.CombineMeshes(front);
        Mesh rear_ = new Mesh();
        rear_.CombineMeshes(rear);
        Mesh top_ = new Mesh();
        top_.CombineMeshes(tps);

        // TripleSideMesh takes its meshes in the order front, rear, top.
        return new TripleSideMesh(front_, rear_, top_);
    }

    /// <summary>
    /// Returns quietly when no transform is set. Otherwise it switches the object and all three
    /// renderers together.
    /// </summary>
    public void SetActive(bool allSides)
    {
        if (transform == null)
        {
            return;
        }
        transform.gameObject.SetActive(allSides);
        frontR.enabled = allSides;
        topR.enabled = allSides;
        rearR.enabled = allSides;
    }
    
    public void setActive(bool front, bool top, bool rear)
    {
        // The object stays active if any side is visible, and is deactivated only when all three
        // are off.
        transform.gameObject.SetActive(front || top || rear);
        frontR.enabled = front;
        topR.enabled = top;
        rearR.enabled = rear;
    }

    /// <summary>
    /// Changes only the renderers and leaves the object's active state as it is.
    /// </summary>
    public void setVisibility(bool front, bool top, bool rear)
    {
        frontR.enabled = front;
        topR.enabled = top;
        rearR.enabled = rear;
    }
    

    public struct TripleSideMesh
    {
        public Mesh front;
        public Mesh top;
        public Mesh rear;

        public TripleSideMesh(Mesh front, Mesh rear, Mesh top)
        {
            this.front = front;
            this.top = top;
            this.rear = rear;
        }
    }
}
