/*
 * Serializable top, front and rear mesh sets for a piece, each entry a MeshArray of meshes.
 */
using System;
using UnityEngine;

[Serializable]
public class PartMesh
{
    [SerializeField]
    public MeshArray[] topParts;

    [SerializeField]
    public MeshArray[] frontParts;

    [SerializeField]
    public MeshArray[] rearParts;
}

[Serializable]
public class MeshArray
{
    public Mesh[] mesh;
}
