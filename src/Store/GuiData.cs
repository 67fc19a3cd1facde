using UnityEngine;
using UnityEngine.UI;

namespace Store
{
    /// <summary>
    /// The parts of an item's rendered prefab: its name label, icon, action button and the point
    /// where the next item goes.
    /// </summary>
    public class GuiData
    {
        public Text name;
        public Image image;
        public Button actionButton;
        public RectTransform nextPointer;
    }
}
