/*
 * Bonus handler that turns on the player's ShieldField for the setup's limit in seconds, switching
 * it off through a warning phase, and counts activations in a static counter.
 */
using Bonusator;
using Gesturator;
using UnityEngine;
using UnityEngine.UI;

public class ActivateShield : BonusHandler {
	public static int appearCount;
	private ShieldField playerField;

	private FlashMode flashMode;
	public int lives = 3;
	public float wanringTime = 3f;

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
		if (playerField != null) {
			lives = info.bonus.GetLimit();
			playerField.Enable();
			// The delayed disable starts the warning so it finishes at the limit; with a limit of
			// 10 and wanringTime 3 the warning begins after 7 seconds.
			Invoker.InvokeDelayed(() => { playerField.DisableWithWarning(wanringTime); }, lives - wanringTime);
		}
		appearCount++;
		if (consume) {
			this.consume(1);
		}
	}

	public override bool CanBeSpawned()
	{
		// Unlike ActivateFlash, there is no appearance-ratio condition here.
		return playerField != null && !playerField.isShieldActive && (flashMode == null || !flashMode.isActive) 
			&& !Singleton<BonusSpawner, DestroyOnLoad>.Instance.IsSpawned<ActivateFlash>() 
			&& !Singleton<BonusSpawner, DestroyOnLoad>.Instance.IsSpawned<ActivateShield>();
	}

}
