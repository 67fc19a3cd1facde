/*
 * Pauses terrain generation for a countdown as long as the bonus's next step increment, consuming
 * that same amount, and turns generation back on when the countdown calls end.
 */
using Bonusator;
using Gesturator;
using UnityEngine;
using UnityEngine.UI;

namespace Bonusator {
	public class FallingPauseHandler : BonusHandler
	{
		public GuiCountdown countdown;

		private void Start()
		{
			countdown = FindObjectOfType<GuiCountdown>();
		}
		public override void action(Bonus info, bool consume = true)
		{
			this.info = info;
			Singleton<Level, DestroyOnLoad>.Instance.terrain.generate = false;
			countdown.startCountdown(info.getBuyIncrement(), "FALLING PAUSED", end);
			if (consume) {
				this.consume(info.getBuyIncrement());
			}
		}

		public void end()
		{
			Singleton<Level, DestroyOnLoad>.Instance.terrain.generate = true;
		}
	}
}
