/*
 * Pickup that plays the spawn, destroy and used triggers of its Animator when the base class
 * reports those events.
 */
using PridaVia;
using UnityEngine;
namespace Bonusator {
	public class BonusPoint : AbstractBonusPoint
	{
		public Animator animator;
		protected override void AfterSpawn()
		{
			this.animator.SetTrigger("spawn");
		}

		protected override void AfterDestroy()
		{
			this.animator.SetTrigger("destroy");
		}

		protected override void AfterUsed()
		{
			this.animator.SetTrigger("used");
		}
	}
}
