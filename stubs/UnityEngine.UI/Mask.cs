// Stand-in for the Unity UI Mask: clips nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;

        public Graphic graphic { get { return GetComponent<Graphic>(); } }
    }
}
