// Stand-in for the Unity UI Mask: clips nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Mask : UIBehaviour
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
    }
}
