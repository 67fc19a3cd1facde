// Stand-in for TextMesh Pro's dropdown: holds the selected option's index.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        public int value { get; set; }
    }
}
