/*
 * Static helpers that change meshes in place: they fill vertex colours, make a random colour, and
 * bake a transform's scale into its mesh.
 */
using System;
using UnityEngine;

namespace Beldera
{
	public class MeshUtils
	{
        
		public MeshUtils ()
		{
		}

		public static Mesh SetVertexColor( Mesh mesh ,Color color, bool graidentByHeight = false ,Vector2 gradientMapping=new Vector2() ) {
			int vertexCount = mesh.vertexCount;
			Color[] colors = new Color[vertexCount];

			// Alpha is the vertex height mapped from gradientMapping.x–y to 0–1 and clamped, so
			// mapping (0,2) gives a vertex at y=1 an alpha of 0.5.
			if (graidentByHeight) {
				for (int i = 0; i < vertexCount; i++) {
					colors [i] = new Color (color.r,color.g,color.b,Mathf.InverseLerp (gradientMapping.x, gradientMapping.y, mesh.vertices [i].y));
				}
			} else {
				for (int i = 0; i < vertexCount; i++) {
					colors [i] = color;
				}
			}
			mesh.colors = colors;
			return mesh;
		}

		public static Color GetRandomZeroOneColor() {
			// The int overload of Random.Range excludes its maximum, so each channel is 0 or 1 and
			// the result is one of eight colours.
			return new Color(UnityEngine.Random.Range(0, 2), UnityEngine.Random.Range(0, 2), UnityEngine.Random.Range(0, 2));
		}



        public static void BakeScaleToFilter(Transform transform)
        {
            MeshFilter meshFilter = transform.gameObject.GetComponent<MeshFilter>();
            if (meshFilter == null)
            {
                Debug.LogErrorFormat("Object {0} doesn't have mesh filter to scale", transform.name);
                return;
            }
            Mesh mesh = meshFilter.mesh;

            Vector3 scale = transform.localScale;

            Vector3[] vertices =  mesh.vertices;

            // This check runs before anything is written, so a zero axis leaves the mesh, children
            // and scale unchanged.
            if ((Mathf.Approximately(0f, scale.x) || Mathf.Approximately(0f, scale.y) || Mathf.Approximately(0f, scale.z)))
            {
                Debug.LogWarning("One of coordinate is zero, scaling by zero is not allowed.");
                return;
            }

            for (int i = 0; i < vertices.Length; i++)
            {
                // With scale (2,1,1), the vertex (1,1,1) becomes (2,1,1).
                vertices[i] = Vector3.Scale(vertices[i], scale);
            }

            mesh.vertices = vertices;
            
            mesh.RecalculateBounds();
            meshFilter.sharedMesh = mesh;

            // The parent's scale becomes one, so scaling each child's local position keeps it at
            // the same world position.
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).localPosition = Vector3.Scale(transform.GetChild(i).localPosition, scale);
            }

            transform.localScale = Vector3.one;

            PridaVia.CLogger.Log("Mesh scale baked");

        }
    }
}
