// Stand-in for the Unity UI Image: holds its values and draws nothing.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public float fillAmount { get; set; } = 1f;
    }
}
