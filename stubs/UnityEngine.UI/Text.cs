// Stand-in for the Unity UI Text: holds its text and layout settings and draws nothing.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        /// <summary>
        /// Unity turns a null or empty text into an empty string; this stub stores null as given.
        /// </summary>
        public virtual string text { get; set; } = string.Empty;
        public int fontSize { get; set; } = 14;
        public Font font { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public bool supportRichText { get; set; } = true;
    }

    public enum HorizontalWrapMode { Wrap, Overflow }

    public enum VerticalWrapMode { Truncate, Overflow }
}
