// Stand-in for TextMesh Pro's input field: holds the typed text.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public string text { get; set; } = string.Empty;
    }
}
