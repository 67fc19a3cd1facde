using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the cubes of the terrain's bottom floor into one line: the resting cubes of that floor
/// are hidden and a line made of their meshes takes their place, then sinks with the ground into
/// the stack of lines under the terrain.
/// </summary>
public class PartToLineConvertor : Singleton<PartToLineConvertor, DestroyOnLoad>
{
    /// <summary>
    /// The line made from the bottom floor, at index 0; older ones are destroyed once a newer
    /// floor is converted, as the line adder has built their rings by then.
    /// </summary>
    public TripleSideObject[] lines = new TripleSideObject[1];

    /// <summary>
    /// Index in lines of the line made last, -1 before any floor is converted.
    /// </summary>
    public int maxCompleteLine = -1;

    /// <summary>
    /// Hides the cubes of the resting pieces that lie on floor and makes the line from them.
    /// </summary>
    public void convertFloor(int floor, IList<PartHandler> pieces)
    {
        var meshes = new List<CombineInstance>();
        for (int i = 0; i < pieces.Count; i++)
        {
            var piece = pieces[i];
            if (!piece.stay)
            {
                continue;
            }

            var cells = piece.part.vectors[piece.rotation];
            for (int k = 0; k < cells.Length && k < piece.blocks.Length; k++)
            {
                var block = piece.blocks[k];
                if (piece.destinationY + Mathf.RoundToInt(cells[k].y) != floor || !block.gameObject.activeSelf)
                {
                    continue;
                }

                var filter = block.GetComponent<MeshFilter>();
                if (filter != null && filter.sharedMesh != null)
                {
                    meshes.Add(new CombineInstance
                    {
                        mesh = filter.sharedMesh,
                        transform = Matrix4x4.TRS(block.position, block.rotation, Vector3.one)
                    });
                }
                block.gameObject.SetActive(false);
                piece.convertedToLine = true;
            }
        }

        var front = new Mesh();
        front.CombineMeshes(meshes.ToArray());
        if (lines[0] != null)
        {
            Destroy(lines[0].transform.gameObject);
        }
        lines[0] = TripleSideObject.Build(TransformData.Zero, front, new Mesh(), new Mesh(), "line");
        maxCompleteLine = 0;
    }

    /// <summary>
    /// Moves a line down with the sinking ground.
    /// </summary>
    public void moveFinalLineDown(float step, int line)
    {
        if (line >= 0 && line < lines.Length && lines[line] != null)
        {
            lines[line].transform.position -= new Vector3(0f, step, 0f);
        }
    }

    /// <summary>
    /// Puts the lines back on whole block heights once the ground stops.
    /// </summary>
    public void alignLines()
    {
        float blockHeight = Level.Instance.blockHeight;
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i] != null)
            {
                var position = lines[i].transform.position;
                position.y = Mathf.Round(position.y / blockHeight) * blockHeight;
                lines[i].transform.position = position;
            }
        }
    }
}
