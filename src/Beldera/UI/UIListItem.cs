using SVGImporter;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Beldera.UI
{
	/// <summary>
	/// One row of a UIListViewer: the texts, images, coloured graphics and buttons that the viewer fills in order.
	/// </summary>
	public class UIListItem : MonoBehaviour
	{
		public TMP_Text[] texts = new TMP_Text[0];
		public Image[] images = new Image[0];
		public SVGImage[] svgImages = new SVGImage[0];
		public Button[] buttons = new Button[0];
		public Graphic[] colors = new Graphic[0];
		public Graphic background;
	}
}
