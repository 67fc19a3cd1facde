/*
 * Colours the attached Graphic with the current scene's main colour from SceneSet on start and on
 * enable, and every 0.2 s while Smooth is on.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(MaskableGraphic))]
public class GuiSetColorByScene : MonoBehaviour {

    public SceneSet ss;
    Graphic graphic;

    public bool _smooth;

    public int overrrideA = -1;
    public void Start()
    {
        Attach();
        SetColor();
        if (_smooth) Smooth = true;
    }

    [SerializeField]
    public bool Smooth
    {

        get
        {
            return _smooth;
        }

        set
        {
            if (value)
            {
                // Cancelling first keeps repeated assignments from stacking several repeating
                // calls.
                CancelInvoke("SetColor");
                InvokeRepeating("SetColor", 0.2f, 0.2f);
            }
            else
            {
                CancelInvoke("SetColor");
            }
            _smooth = value;
        }
    }
    public void SetColor(Color c)
    {
        graphic.color = c;
    }



    public void SetColor()
    {
        Color c = ss.actualScene.mainColor;

        if (overrrideA >= 0)
        {
            // Read on a 0–256 scale, so 128 gives alpha 0.5; -1 keeps the scene's own alpha.
            c.a = (overrrideA / 256f);
        }

        SetColor(c);
    }

    private void Attach()
    {
        ss = Singleton<SceneSet>.Instance;
        graphic = GetComponent<Graphic>();
    }

    public void OnEnable()
    {
        if(graphic == null) Attach();

        SetColor();
    }

}
