// Replacement for the SVG Importer's UI component and asset: the image holds its colour and vector
// graphic and draws nothing.
using UnityEngine;
using UnityEngine.UI;

namespace SVGImporter
{
    public class SVGAsset : ScriptableObject { }

    public class SVGImage : MaskableGraphic
    {
        public SVGAsset vectorGraphics { get; set; }
    }
}
