using Bonusator;
using UnityEngine;
using UnityEngine.UI;

public class RandomBonus : BonusHandler
{
	bool picking;

	public void Awake()
	{
		connector = FindObjectOfType<BonusButtonConnector>();
	}

	/// <summary>
	/// Runs the effect of another random spawnable bonus, passing the consume flag on, then
	/// consumes this bonus too. It cannot pick itself; when no other pickup allows spawning, only
	/// this bonus is consumed.
	/// </summary>
	public override void action(Bonus info, bool consume = true)
	{
		this.info = info;
		BonusSpawner spawner = Singleton<BonusSpawner, DestroyOnLoad>.Instance;
		picking = true;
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
		picking = false;

		if (consume) {
			this.consume(1);
		}
	}

	public override bool CanBeSpawned()
	{
		return !picking;
	}

}
