/*
 * Base for bonus effects: subclasses implement action, keep the Bonus they were run with, and call
 * consume to lower its stored count and refresh the bonus buttons, while graphicsToShow can be
 * shown or hidden together.
 */
using PridaVia;
using Gesturator;
using UnityEngine;
using UnityEngine.UI;

namespace Bonusator {
	public abstract class BonusHandler : MonoBehaviour
	{
		protected Bonus info;
		protected BonusButtonConnector connector;
		public Graphic[] graphicsToShow;

		public void showGraphics()
		{
			foreach (Graphic graphic in graphicsToShow) {
				graphic.gameObject.SetActive(true);
			}
		}

		public void hideGraphics()
		{
			foreach (Graphic graphic in graphicsToShow) {
				graphic.gameObject.SetActive(false);
			}
		}

		public abstract void action(Bonus info, bool consume = true);

		private void Awake()
		{
			connector = FindObjectOfType<BonusButtonConnector>();
		}

		/// <summary>
		/// connector must already be set; subclasses that declare their own Awake set it there
		/// themselves.
		/// </summary>
		protected void consume(int amount)
		{
			info.consume(amount);
			connector.updateCounts();
		}

		public virtual bool CanBeSpawned()
		{
			return true;
		}
	}
}
