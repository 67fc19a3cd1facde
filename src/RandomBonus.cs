using Bonusator;
using UnityEngine;
using UnityEngine.UI;

public class RandomBonus : BonusHandler
{
	public void Awake()
	{
	}

	/// <summary>
	/// Runs the effect of another random spawnable bonus, passing the consume flag on, then
	/// consumes this bonus too. Picking itself retries; when no pickup allows spawning, only this
	/// bonus is consumed.
	/// </summary>
	public override void action(Bonus info, bool consume = true)
	{
		BonusSpawner spawner = Singleton<BonusSpawner, DestroyOnLoad>.Instance;
		while (true) {
			AbstractBonusPoint point = spawner.PickRandomBonus();
			if (point == null) {
				break;
			}
			if (point != info.inGameSpawnObject) {
				point.info.handler.action(point.info, consume);
				break;
			}
		}

		if (consume) {
			this.consume(1);
		}
	}

	public override bool CanBeSpawned()
	{
		return true;
	}

}
