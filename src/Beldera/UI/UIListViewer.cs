using System;
using System.Collections.Generic;
using SVGImporter;
using UnityEngine;

namespace Beldera.UI
{
	/// <summary>
	/// A vertical list of rows made from a row template. Add fills a new row with its values in order:
	/// strings go to the row's texts, sprites to its images, SVG assets to its SVG images, colours to its
	/// coloured graphics, and actions to its buttons.
	/// </summary>
	public class UIListViewer : MonoBehaviour
	{
		public UIListItem itemTemplate;
		public RectTransform container;
		private readonly List<UIListItem> items = new List<UIListItem>();

		private RectTransform Container
		{
			get { return container != null ? container : (RectTransform)transform; }
		}

		public UIListItem Add(params object[] values)
		{
			return AddWithSpecialItem(itemTemplate, values);
		}

		public UIListItem Add(string text, Action action)
		{
			return Add(new object[] { text, action });
		}

		public UIListItem Add(string text, string secondText, Action action)
		{
			return Add(new object[] { text, secondText, action });
		}

		public UIListItem Add(string text, string secondText, string thirdText, Color color, Action action, Action secondAction)
		{
			return Add(new object[] { text, secondText, thirdText, color, action, secondAction });
		}

		public UIListItem AddWithSpecialItem(UIListItem template, object[] values)
		{
			UIListItem item = Instantiate(template, Container);
			item.gameObject.SetActive(true);
			int text = 0, image = 0, vector = 0, color = 0, button = 0;
			foreach (object value in values)
			{
				if (value is string && text < item.texts.Length)
				{
					item.texts[text++].SetTranslatedText((string)value);
				}
				else if (value is Sprite && image < item.images.Length)
				{
					item.images[image++].sprite = (Sprite)value;
				}
				else if (value is SVGAsset && vector < item.svgImages.Length)
				{
					item.svgImages[vector++].vectorGraphics = (SVGAsset)value;
				}
				else if (value is Color && color < item.colors.Length)
				{
					item.colors[color++].color = (Color)value;
				}
				else if (value is Action && button < item.buttons.Length)
				{
					Action action = (Action)value;
					item.buttons[button++].onClick.AddListener(() => action());
				}
			}
			items.Add(item);
			return item;
		}

		public void Empty()
		{
			foreach (var item in items)
			{
				if (item != null) Destroy(item.gameObject);
			}
			items.Clear();
		}

		/// <summary>
		/// Stacks the rows from the top and sizes the container to hold them all.
		/// </summary>
		public void AutoResize()
		{
			float height = 0f;
			foreach (var item in items)
			{
				var row = (RectTransform)item.transform;
				row.anchoredPosition = new Vector2(row.anchoredPosition.x, -height);
				height += row.sizeDelta.y;
			}
			Container.sizeDelta = new Vector2(Container.sizeDelta.x, height);
		}

		/// <summary>
		/// The first row whose text at that index contains the given text, or null.
		/// </summary>
		public UIListItem GetItemContains(string text, int textIndex)
		{
			return items.Find(item => item != null && item.texts.Length > textIndex && item.texts[textIndex].text.Contains(text));
		}
	}
}
