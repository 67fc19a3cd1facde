/*
 * Builds a thick-walled tube (a ring with height) as a Unity Mesh, and the bottom and top can have
 * different radii and wall thickness. Generate fills four vertex blocks in turn: bottom cap, top
 * cap, outer wall, inner wall. Normals, UVs and triangle indices are then written block by block
 * in that same order, and each loop continues the shared index from where the previous loop
 * stopped. TestGenerate passes the inspector fields to Generate and shows the result on this
 * object's MeshFilter.
 */
using UnityEngine;

public class TubeGenerator : MonoBehaviour {
	private Mesh generated;
	public float height = 1.0f;
	public int nbSides = 24;
	/// <summary>
	/// Mid radius of the bottom ring; bottomRadius2 is the wall thickness, split evenly on either
	/// side, so 0.5 and 0.15 give an inner radius of 0.425 and an outer radius of 0.575. The top
	/// fields work the same way at y = height.
	/// </summary>
	public float bottomRadius1 = 0.5f;
	public float bottomRadius2 = 0.15f;
	public float topRadius1 = 0.5f;
	public float topRadius2 = 0.15f;

	/// <summary>
	/// Runs from the inspector with a rotationOffset of 0.5; if this object has no MeshFilter, the
	/// mesh is built but not displayed.
	/// </summary>
	[AdvancedInspector.Inspect]
	public void TestGenerate(){
		generated = Generate (height, nbSides, bottomRadius1, bottomRadius2, topRadius1, topRadius2, 0.5f);
		MeshFilter filter = GetComponent<MeshFilter> ();
		if (filter != null) {
			filter.mesh = generated;
		}
	}
	
	public static Mesh Generate(float height = 1.0f, int nbSides = 24, float bottomRadius1 = 0.5f, float bottomRadius2 = 0.15f, float topRadius1 = 0.5f, float topRadius2 = 0.15f, float rotationOffset = 0.5f){
		Mesh mesh = new Mesh();
		mesh.Clear();

		// Each block holds nbSides + 1 inner/outer pairs, because sectionsCounter wraps to 0 on
		// the last pair and repeats the first position, which lets the UV seam reach 1. 24 sides
		// give 50 vertices per block and 200 in all.
		int nbVerticesBottomRadius = nbSides*2+2;
		int nbVerticesTopRadius = nbSides*2+2;
		
		// Vertices on the bottom radius : Inside, Outside + Inside, Outside...
		Vector3[] vertices = new Vector3[(nbVerticesBottomRadius+nbVerticesTopRadius)*2];
		int i = 0;
		float TWOPI = Mathf.PI * 2;
		int sectionsCounter = 0;
		for(; i < nbVerticesBottomRadius; i+= 2){
			sectionsCounter = sectionsCounter == nbSides ? 0 : sectionsCounter;
			// The offset shifts every section by a fraction of one side; with 24 sides and 0.5,
			// the first pair sits at 7.5 degrees.
			float slice = (((float)(sectionsCounter++) + rotationOffset) / (nbSides)) * TWOPI;
			float cos = Mathf.Cos(slice);
			float sin = Mathf.Sin(slice);
			vertices[i] = new Vector3(cos*(bottomRadius1-(bottomRadius2*0.5f)), 0, sin*(bottomRadius1-(bottomRadius2*0.5f)));
			vertices[i+1] = new Vector3(cos*(bottomRadius1+(bottomRadius2*0.5f)), 0, sin*(bottomRadius1+(bottomRadius2*0.5f)));
		}
		sectionsCounter = 0;

		for(; i < nbVerticesBottomRadius*2; i+= 2){
			sectionsCounter = sectionsCounter == nbSides ? 0 : sectionsCounter;
			float slice = (((float)(sectionsCounter++) + rotationOffset) / nbSides) * TWOPI;
			float cos = Mathf.Cos(slice);
			float sin = Mathf.Sin(slice);
			vertices[i] = new Vector3(cos*(topRadius1-(topRadius2*0.5f)), height, sin*(topRadius1-(topRadius2*0.5f)));
			vertices[i+1] = new Vector3(cos*(topRadius1+(topRadius2*0.5f)), height, sin*(topRadius1+(topRadius2*0.5f)));
		}
		sectionsCounter = 0;

		// The outer wall repeats the caps' outer-edge positions as top/bottom pairs, so the wall
		// can carry sideways normals while the caps keep vertical ones.
		for(; i < nbVerticesBottomRadius*2+nbVerticesTopRadius; i+= 2){
			sectionsCounter = sectionsCounter == nbSides ? 0 : sectionsCounter;
			float slice = (((float)(sectionsCounter++) + rotationOffset) / nbSides) * TWOPI;
			float cos = Mathf.Cos(slice);
			float sin = Mathf.Sin(slice);
			vertices[i] = new Vector3(cos*(topRadius1+(topRadius2*0.5f)), height, sin*(topRadius1+(topRadius2*0.5f)));
			vertices[i+1] = new Vector3(cos*(bottomRadius1+(bottomRadius2*0.5f)), 0, sin*(bottomRadius1+(bottomRadius2*0.5f)));
		}
		sectionsCounter = 0;

		for(; i < vertices.Length; i+= 2){
			sectionsCounter = sectionsCounter == nbSides ? 0 : sectionsCounter;
			float slice = (((float)(sectionsCounter++) + rotationOffset) / nbSides) * TWOPI;
			float cos = Mathf.Cos(slice);
			float sin = Mathf.Sin(slice);
			vertices[i] = new Vector3(cos*(topRadius1-(topRadius2*0.5f)), height, sin*(topRadius1-(topRadius2*0.5f)));
			vertices[i+1] = new Vector3(cos*(bottomRadius1-(bottomRadius2*0.5f)), 0, sin*(bottomRadius1-(bottomRadius2*0.5f)));
		}

		// Normals
		Vector3[] normals = new Vector3[vertices.Length];
		
		// BottomRadius normals are down
		for( i = 0;  i < nbVerticesBottomRadius; i++){
			normals[i] = Vector3.down;
		}
		// TopRadius normals are up
		for( ;  i < nbVerticesBottomRadius*2; i++){
			normals[i] = Vector3.up;
		}
		// Cylinder external normals
		sectionsCounter = 0;
		// Wall normals point radially out at each vertex's angle, which shades the wall smoothly
		// around the tube.
		for( ;  i < nbVerticesBottomRadius*2+nbVerticesTopRadius; i+=2){
			sectionsCounter = sectionsCounter == nbSides ? 0 : sectionsCounter;
			float slice = (((float)(sectionsCounter++) + rotationOffset) / nbSides) * TWOPI;
			normals[i] = new Vector3(Mathf.Cos(slice), 0, Mathf.Sin(slice));
			normals[i+1] = normals[i];
		}
		// Cylinder internal normals
		sectionsCounter = 0;
		for( ;  i < vertices.Length; i+=2){
			sectionsCounter = sectionsCounter == nbSides ? 0 : sectionsCounter;
			float slice = (((float)(sectionsCounter++) + rotationOffset) / nbSides) * TWOPI;
			normals[i] = -new Vector3(Mathf.Cos(slice), 0, Mathf.Sin(slice));
			normals[i+1] = normals[i];
		}
		
		// UVs
		Vector2[] uvs = new Vector2[vertices.Length];
		// BottomRadius
		i = 0;
		 sectionsCounter = 0;
		// Cap UVs run u from 0 on the inner edge to 1 on the outer edge; v steps by 1/nbSides and
		// reaches exactly 1 on the seam pair, since this counter does not wrap.
		for( ;  i < nbVerticesBottomRadius; ){
			float curveSlice = (float)(sectionsCounter++) / (float)nbSides;
			uvs[i++] = new Vector2(0, curveSlice);
			uvs[i++] = new Vector2(1, curveSlice);
		}
		// TopRadius
		sectionsCounter = 0;
		for( ;  i < nbVerticesBottomRadius*2; ){
			float curveSlice = (float)(sectionsCounter++) / (float)nbSides;
			uvs[i++] = new Vector2(0, curveSlice);
			uvs[i++] = new Vector2(1, curveSlice);
		}
		// Cylinder external
		sectionsCounter = 0;
		// Wall UVs swap the axes: u follows the angle, and v is 0 on the top vertex and 1 on the
		// bottom one.
		for( ;  i < nbVerticesBottomRadius*2+nbVerticesTopRadius; i+=2){
			float curveSlice = (float)(sectionsCounter++) / (float)nbSides;
			uvs[i] = new Vector2(curveSlice, 0);
			uvs[i+1] = new Vector2(curveSlice, 1);
		}
		// Cylinder internal
		sectionsCounter = 0;
		for( ;  i < vertices.Length; i+=2){
			float curveSlice = (float)(sectionsCounter++) / (float)nbSides;
			uvs[i] = new Vector2(curveSlice, 0);
			uvs[i+1] = new Vector2(curveSlice, 1);
		}
		
		// Triangles
		int nbTriangles = nbSides*4;
		int nbIndexes = nbTriangles*2;
		int nbTrianglesIndexes = nbIndexes*3;
		
		int[] triangles = new int[nbTrianglesIndexes];
		int tri = 0;
		sectionsCounter = 0;
		// Bottom Cap
		for(; sectionsCounter < nbSides; sectionsCounter++){
			int i0 = sectionsCounter*2;
			int i1 = sectionsCounter*2+2;
			
			triangles[tri++] = i1+1;
			triangles[tri++] = i1;
			triangles[tri++] = i0;
			
			triangles[tri++] = i0+1;
			triangles[tri++] = i1+1;
			triangles[tri++] = i0;
		}
		// Top Cap
		for(; sectionsCounter < nbSides*2; sectionsCounter++){
			// The counter continues from the previous loop, so s*2 alone would lag 2 vertices per
			// block; the extra +2 lands on the block start, for example s = nbSides gives
			// 2*nbSides+2.
			int i0 = sectionsCounter*2+2;
			int i1 = sectionsCounter*2+4;
			
			triangles[tri++] = i0;
			triangles[tri++] = i1;
			triangles[tri++] = i1+1;
			
			triangles[tri++] = i0;
			triangles[tri++] = i1+1;
			triangles[tri++] = i0+1;
		}
		// Cylinder external 
		for(; sectionsCounter < nbSides*3; sectionsCounter++){
			int i0 = (sectionsCounter*2+4);
			int i1 = sectionsCounter*2+6;
			
			triangles[tri++] = i0;
			triangles[tri++] = i1;
			triangles[tri++] = i1+1;
			
			triangles[tri++] = i0;
			triangles[tri++] = i1+1;
			triangles[tri++] = i0+1;
		}
		// Cylinder internal
		for(; sectionsCounter < nbSides*4; sectionsCounter++){
			int i0 = (sectionsCounter*2+6);
			int i1 = sectionsCounter*2+8;
			
			triangles[tri++] = i1+1;
			triangles[tri++] = i1;
			triangles[tri++] = i0;
			
			triangles[tri++] = i0+1;
			triangles[tri++] = i1+1;
			triangles[tri++] = i0;
		}
		
		// Vertices go in before triangles because Unity rejects indices beyond the current vertex
		// count.
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.uv = uvs;
		mesh.triangles = triangles;

		mesh.RecalculateBounds();
	
		return mesh;
	}
}
