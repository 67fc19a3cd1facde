using UnityEngine;

/// <summary>
/// The flash bonus: for bonusDuration seconds the runner's shield field takes shieldStrength hits
/// and the flash effect shows.
/// </summary>
public class FlashMode : MonoBehaviour
{
	public int shieldStrength = 1;
	public int bonusDuration = 5;
	/// <summary>
	/// Shown while the flash lasts.
	/// </summary>
	public GameObject effect;

	public bool isActive { get; private set; }

	ShieldField shield;

	public void Enable()
	{
		if (shield == null) {
			shield = FindObjectOfType<ShieldField>();
		}
		isActive = true;
		if (effect != null) {
			effect.SetActive(true);
		}
		if (shield != null) {
			shield.Enable(shieldStrength);
		}
		CancelInvoke("Disable");
		Invoke("Disable", bonusDuration);
	}

	public void Disable()
	{
		CancelInvoke("Disable");
		isActive = false;
		if (effect != null) {
			effect.SetActive(false);
		}
		if (shield != null && shield.isShieldActive) {
			shield.Disable();
		}
	}
}
