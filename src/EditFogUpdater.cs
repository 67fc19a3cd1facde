/*
 * In the editor outside play mode, sets the global fog color to a blend of this renderer's two
 * material colors.
 */
using UnityEngine;
using AdvancedInspector;

[ExecuteInEditMode]
public class EditFogUpdater : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	// Update is called once per frame
	[Inspect]
	void Update () {
        if(Application.isEditor && !Application.isPlaying)
        {
            var r= GetComponent<Renderer>();
            // _Amount runs from -1 to 1 and is mapped to 0 to 1, so 0 gives the midpoint of the
            // two colors.
            Color col = Color.Lerp(r.sharedMaterial.GetColor("_Color1"), r.sharedMaterial.GetColor("_Color2"), (r.sharedMaterial.GetFloat("_Amount")+1)/2);
            Shader.SetGlobalColor("_GlobalFogColor", col);
        }
	}

}
