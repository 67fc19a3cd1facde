/*
 * Stores a piece as grid cell offsets and derives, for each of four quarter-turn rotations, the
 * rotated cells, each column's lowest cell and each column's top edge. init builds all three
 * arrays by running Rotate on defaultVectors, then GetShape and GetHeights on the result. The
 * vectors, shapes and heights accessors call init again whenever their array or its rotation-0
 * slot is missing. Rotations switched off in allowedRotations reuse the arrays and mesh of the
 * highest-numbered allowed rotation.
 */
using System;
using UnityEngine;

[Serializable]
public class Part {
    public int id;
    public Vector2[] defaultVectors;
    protected Vector2[][] _vectors;
    protected int[][] _shapes;
    protected int[][] _heights;
    public Mesh[] meshes;
    public PartMesh[] parts;
    [AdvancedInspector.CollectionAttribute(EnumType = typeof(Rotations))]
    public bool[] allowedRotations = new[] { true, true, true, true };

    public Part() { }

    /// <summary>
    /// frontParts must be given, because its outer and inner lengths size every loop; rearParts and
    /// topParts need at least the same shape. Each mesh array is wrapped in a new MeshArray inside
    /// a new PartMesh.
    /// </summary>
    public Part(int id, Vector2[] newVectors, Mesh[] meshes = null, Mesh[][][] frontParts = null,
        Mesh[][][] rearParts = null, Mesh[][][] topParts = null) {
        this.id = id;
        this.meshes = meshes;
        parts      = new PartMesh[frontParts.Length];

        for (int i = 0; i < frontParts.Length; ++i) {
            parts[i]            = new PartMesh();
            parts[i].topParts   = new MeshArray[frontParts[i].Length];
            parts[i].frontParts = new MeshArray[frontParts[i].Length];
            parts[i].rearParts  = new MeshArray[frontParts[i].Length];
            for (int j = 0; j < frontParts[i].Length; ++j) {
                parts[i].frontParts[j] = new MeshArray();
                parts[i].rearParts[j]  = new MeshArray();
                parts[i].topParts[j]   = new MeshArray();

                parts[i].frontParts[j].mesh = frontParts[i][j];
                parts[i].rearParts[j].mesh  = rearParts[i][j];
                parts[i].topParts[j].mesh   = topParts[i][j];
            }
        }

        defaultVectors = newVectors;
        init();
    }

    public Vector2[][] vectors {
        get {
            if (_vectors == null || _vectors[0] == null) {
                init();
            }

            return _vectors;
        }
    }

    public int[][] shapes {
        get {
            if (_shapes == null || _shapes[0] == null) {
                init();
            }

            return _shapes;
        }
    }

    public int[][] heights {
        get {
            if (_heights == null || _heights[0] == null) {
                init();
            }

            return _heights;
        }
    }

    public override string ToString() {
        return "id:" + id + " size: " + (defaultVectors != null ? defaultVectors.Length : 0);
    }

    /// <summary>
    /// Rotation i turns the cells by i * 90 degrees. When any rotation is disallowed, meshes must
    /// hold four entries, because that rotation's slot in meshes is overwritten too.
    /// </summary>
    private void init() {
        _shapes  = new int[4][];
        _heights = new int[4][];
        _vectors = new Vector2[4][];
        int lastAllow = 0;
        for (int i = 0; i < 4; i++) {
            if (allowedRotations[i]) {
                _vectors[i] = Rotate(defaultVectors, i * 90);
                _shapes[i]  = GetShape(_vectors[i]);
                _heights[i] = GetHeights(_vectors[i]);
                lastAllow   = i;
            }
        }

        for (int i = 0; i < 4; i++) {
            if (!allowedRotations[i]) {
                _shapes[i]  = _shapes[lastAllow];
                _heights[i] = _heights[lastAllow];
                _vectors[i] = _vectors[lastAllow];
                meshes[i]   = meshes[lastAllow];
            }
        }
    }

    /// <summary>
    /// For each column x from 0 to the largest x, this keeps the lowest cell y, or -1 for a column
    /// with no cells. Example: cells (0,0), (0,1) and (1,1) give [0,1].
    /// </summary>
    public int[] GetShape(Vector2[] data) {
        var    max   = GetMax(data);
        int[] shapes = new int[(int) max.x + 1];
        for (int i = 0; i <= max.x; ++i) {
            shapes[i] = -1;
        }

        for (int i = 0; i < data.Length; ++i) {
            if (data[i].y < shapes[(int) data[i].x] || shapes[(int) data[i].x] == -1) {
                shapes[(int) data[i].x] = Mathf.RoundToInt(data[i].y);
            }
        }

        return shapes;
    }

    /// <summary>
    /// This walks the cells the same way as GetShape but keeps the top edge, which is the highest y
    /// plus one. The example cells from GetShape give [2,2].
    /// </summary>
    public int[] GetHeights(Vector2[] data) {
        var    max     = GetMax(data);
        int[] heights = new int[(int) max.x + 1];
        for (int i = 0; i <= max.x; ++i) {
            heights[i] = -1;
        }

        for (int i = 0; i < data.Length; ++i) {
            if (data[i].y + 1 > heights[(int) data[i].x] || heights[(int) data[i].x] == -1) {
                heights[(int) data[i].x] = Mathf.RoundToInt(data[i].y) + 1;
            }
        }

        return heights;
    }

    /// <summary>
    /// Both components start at 0, so the result is never negative and an empty array yields (0,0).
    /// </summary>
    public Vector2 GetMax(Vector2[] data) {
        var x = 0f;
        var y = 0f;
        foreach (Vector2 v in data) {
            x = v.x > x ? v.x : x;
            y = v.y > y ? v.y : y;
        }

        return new Vector2(x, y);
    }

    /// <summary>
    /// Each cell is turned counterclockwise about the origin, then shifted by the unrotated maxima
    /// so it lands back at non-negative coordinates; only 90, 180 and 270 degrees get a shift.
    /// Example with max (2,1): cell (2,0) at 90 degrees becomes (0,2), then x + 1 gives (1,2).
    /// </summary>
    Vector2[] Rotate(Vector2[] data, float deg) {
        float rad = deg * Mathf.Deg2Rad;
        Vector2[] res = new Vector2[data.Length];
        var max = GetMax(data);
        for (int i = 0; i < data.Length; ++i) {
            res[i].x = data[i].x * Mathf.Cos(rad) - data[i].y * Mathf.Sin(rad);
            res[i].y = data[i].x * Mathf.Sin(rad) + data[i].y * Mathf.Cos(rad);
            if (deg == 90) {
                res[i].x = res[i].x + max.y;
            } else if (deg == 180) {
                res[i].x = res[i].x + max.x;
                res[i].y = res[i].y + max.y;
            } else if (deg == 270) {
                res[i].y = res[i].y + max.x;
            }

            // Rounding clears the small float error of Cos and Sin, so cells stay on whole grid
            // positions that GetShape and GetHeights can use as indices.
            res[i].x = Mathf.Round(res[i].x);
            res[i].y = Mathf.Round(res[i].y);
        }

        return res;
    }
}
