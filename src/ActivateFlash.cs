/*
 * Bonus handler that turns on the scene's FlashMode with shield strength 1 for as long as the
 * bonus setup's limit, and counts each activation in a static counter that ActivateShield's
 * counter limits.
 */
using Bonusator;
using Gesturator;
using Levels;
using UnityEngine;
using UnityEngine.UI;

public class ActivateFlash : BonusHandler
{
	public static int appearCount;
	private ShieldField playerField;

	private FlashMode flashMode;
	public int lives = 1;

	public void Awake()
	{
		playerField = FindObjectOfType<ShieldField>();
		flashMode = FindObjectOfType<FlashMode>();
		connector = FindObjectOfType<BonusButtonConnector>();
		appearCount = 0;
	}

	public override void action(Bonus info, bool consume = true)
	{
		this.info = info;
		if (flashMode != null) {
			flashMode.shieldStrength = 1;
			flashMode.bonusDuration = info.bonus.GetLimit();
			flashMode.Enable();
		}
		appearCount++;
		if (consume) {
			this.consume(1);
		}
	}

	public override bool CanBeSpawned()
	{
		// Allowed only while no flash or shield is running or already lying on the field, and only
		// while flashes stay below twice the shields; e.g. 2 shields and 3 flashes gives 4 > 3,
		// allowed, but a fourth flash is not.
		return flashMode != null && !flashMode.isActive && (playerField == null || !playerField.isShieldActive) 
			&& !Singleton<BonusSpawner, DestroyOnLoad>.Instance.IsSpawned<ActivateFlash>() 
			&& !Singleton<BonusSpawner, DestroyOnLoad>.Instance.IsSpawned<ActivateShield>() && ActivateShield.appearCount * 2 > appearCount;
	}
}
