/*
 * Picks a CanvasScaler reference resolution from the physical screen diagonal. Screens at or below
 * minScreenSize inches get minReferenceDimensions, screens at or above maxScreenSize get
 * maxReferenceDimensions, and sizes in between are interpolated. It runs on enable, in edit mode
 * too, where debugScale multiplies the blend.
 */
using AdvancedInspector;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
[ExecuteInEditMode]
public class GuiScaler : MonoBehaviour
{
    CanvasScaler cs;
    public float debugScale = 1f;
    public float minScreenSize = 4f;
    public float maxScreenSize = 7f;

    public Vector2 minReferenceDimensions = new Vector2(720, 1280);
    public Vector2 maxReferenceDimensions = new Vector2(1080, 920);

    Vector2 lastResolution = new Vector2(-1, -1);

    public void CalculateScale()
    {
        float inch = ScreenInch();

        //calculate Lerp Bettwen
        float tbw = Mathf.InverseLerp(minScreenSize, maxScreenSize, inch);
        if (Application.isEditor) {
            tbw *= debugScale;
        }
        Vector2 toSet = Vector2.Lerp(minReferenceDimensions, maxReferenceDimensions, tbw);

        if (!Mathf.Approximately(toSet.x, lastResolution.y))
            cs.referenceResolution = toSet;

        lastResolution = toSet;
    }
    
    /// <summary>
    /// Diagonal in pixels divided by dots per inch: 1080 x 1920 at 400 dpi is about 2203 / 400, or
    /// 5.5 inches.
    /// </summary>
    public float ScreenInch()
    {
        int w = Screen.width * Screen.width;
        int h = Screen.height * Screen.height;

        float inch = w + h;
        inch = Mathf.Sqrt(inch);

        return inch / Screen.dpi;
    }

    [Inspect]
    public void SetAllScalers()
    {
        // Copies this scaler's debugScale to every active scaler in the scene; each one applies it
        // the next time CalculateScale runs.
        float scale = debugScale;
        GuiScaler[] all = FindObjectsOfType<GuiScaler>();
        if(all != null)
        {
            foreach (GuiScaler c in all)
            {
                c.debugScale = scale;
            }
        }
    }

	//called in awake , thus makesure for standard algorythm to work, it must be done prewiously
	void OnEnable()
    {
        cs = GetComponent<CanvasScaler>();
        CalculateScale();
    }
}
