/*
 * Each frame this places a point at distance behind the light's rotation (along its local -Z),
 * shifted to the pivot plus pivotOffset, and writes it into the _LightSource vector of every
 * assigned material. It optionally pushes globalFog as the global fog color. It runs in edit mode
 * too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GradientShading : MonoBehaviour {

	public Material[] mat;
	public Light lightSource;
	public Vector3 pivotOffset;
	Transform lightTrans;
	public float distance;

	public Transform pivot;
	public bool overwriteGloabalFog;
	public Color globalFog;

	int propID;
	Vector4 lightSourceVector;
	
	void Start ()
	{
		propID = Shader.PropertyToID("_LightSource");
	}

	void OnEnable ()
	{
		lightTrans = lightSource != null ? lightSource.transform : null;
		// Disabling the component keeps Update from running while the light or pivot is
		// unassigned.
		if(lightSource == null || mat == null || pivot == null)
		{
			Debug.LogError("GradientShading: please assign all required references!");
			enabled = false;
		}
		else
		{
			enabled = true;
		}
		if(overwriteGloabalFog) setFog();
	}
	
	void Update () 
	{
		// Example: distance 5, identity light rotation, pivot (1,0,0), offset (0,1,0) gives
		// (1,1,-5).
		lightSourceVector = lightTrans.rotation * new Vector3(0,0,-distance) + pivot.position + pivotOffset;
		for(int i = 0;i < mat.Length;i++) mat[i].SetVector(propID, lightSourceVector);

		// In the editor, fog is reapplied every frame so color edits show at once; elsewhere only
		// OnEnable applies it.
		if (overwriteGloabalFog && Application.isEditor) {
			setFog();
		}
	}

	[AdvancedInspector.InspectAttribute]
	void setFog() {
		Shader.SetGlobalColor ("_GlobalFogColor", globalFog);
	}
	
	void OnDrawGizmos ()
	{
		// The sphere marks the last computed light point, which stays at zero until Update has
		// run.
		if(mat != null && mat[0] != null)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere((Vector3)lightSourceVector, 0.1f);
		}		
	}
}
