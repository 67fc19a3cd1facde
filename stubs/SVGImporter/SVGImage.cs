// Replacement for the SVG Importer's SVGImage UI component: holds its colour and draws nothing.
using UnityEngine.UI;

namespace SVGImporter
{
    public class SVGImage : MaskableGraphic
    {
    }
}
