/*
 * Serializable collider layout: for each rotation, a list of rectangular blocks, each with a size
 * and position.
 */
using System;
using UnityEngine;

[Serializable]
public class PartCollider
{
    public Rotation[] rotations;

    [Serializable]
    public class Rotation
    {
        public Block[] blocks;
    }

    [Serializable]
    public class Block
    {
        public Vector2 size;
        public Vector2 position;
    }
}
