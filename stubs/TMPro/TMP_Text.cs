// Stand-in for TextMesh Pro's text components: hold their text, font and size and draw nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = string.Empty;

        public float fontSize { get; set; } = 36f;

        public FontStyles fontStyle { get; set; }

        public TMP_FontAsset font { get; set; }

        public void SetText(string value) { text = value; }
    }

    [System.Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_FontAsset : ScriptableObject { }
}
