using UnityEngine;

/// <summary>
/// Bakes the colours of a texture into the vertex colours of a mesh: each vertex takes the texel
/// at its UV. The texture is the renderer's main texture and the mesh the filter's own mesh,
/// unless others are set.
/// </summary>
public class TextureToVertexColor : MonoBehaviour
{
	public Texture2D texture;
	public MeshFilter target;

	public void Bake()
	{
		if (target == null) {
			target = GetComponent<MeshFilter>();
		}
		if (texture == null) {
			Renderer rend = GetComponent<Renderer>();
			if (rend != null && rend.sharedMaterial != null) {
				texture = rend.sharedMaterial.mainTexture as Texture2D;
			}
		}
		if (target == null || texture == null) {
			return;
		}

		Mesh mesh = target.mesh;
		Vector2[] uv = mesh.uv;
		Color[] colors = new Color[mesh.vertexCount];
		for (int i = 0; i < colors.Length && i < uv.Length; i++) {
			int x = Mathf.Clamp(Mathf.FloorToInt(Mathf.Repeat(uv[i].x, 1f) * texture.width), 0, texture.width - 1);
			int y = Mathf.Clamp(Mathf.FloorToInt(Mathf.Repeat(uv[i].y, 1f) * texture.height), 0, texture.height - 1);
			colors[i] = texture.GetPixel(x, y);
		}
		mesh.colors = colors;
	}
}
