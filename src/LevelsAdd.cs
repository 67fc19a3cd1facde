/*
 * Raises the level terrain once per unit of the bonus setup's limit, consuming one use; test
 * repeats the raise with the last stored count from the inspector, and the bonus may always spawn.
 */
using AdvancedInspector;
using Bonusator;
using UnityEngine;
using UnityEngine.UI;

public class LevelsAdd : BonusHandler
{

	GuiUpdatableText text;
	public int debugCount = 1;
	public float speed = 0.1f;

	public void Start()
	{
		text = GuiUpdatableText.getById("universal");
	}

	public override void action(Bonus info, bool consume)
	{
		this.info = info;
		// The limit is kept in debugCount, so later test calls reuse it.
		debugCount = info.bonus.GetLimit();
		for (int i = 0; i < debugCount; i++) {
			Singleton<Level, DestroyOnLoad>.Instance.terrain.moveTerrainUp();
		}
		if (consume) { this.consume(1); }
	}

	[Inspect]
	public void test()
	{
		for (int i = 0; i < debugCount; i++) {
			Singleton<Level, DestroyOnLoad>.Instance.terrain.moveTerrainUp();
		}
	}

	public override bool CanBeSpawned()
	{
		return true;
	}
}
