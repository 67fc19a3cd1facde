using UnityEngine;

/// <summary>
/// A shield around the runner. While it is active a hit of a falling piece is absorbed instead
/// of killing the runner. A shield given a strength breaks after that many hits; one without
/// lasts until it is disabled. DisableWithWarning blinks the field for the warning time first.
/// </summary>
public class ShieldField : MonoBehaviour
{
	/// <summary>
	/// The visible field.
	/// </summary>
	public GameObject field;
	public float blinkInterval = 0.2f;

	public bool isShieldActive { get; private set; }

	/// <summary>
	/// Hits the shield still takes; 0 for no limit.
	/// </summary>
	int strength;

	public void Enable()
	{
		Enable(0);
	}

	public void Enable(int strength)
	{
		CancelInvoke("blink");
		CancelInvoke("Disable");
		this.strength = strength;
		isShieldActive = true;
		show(true);
	}

	public void Hit()
	{
		if (!isShieldActive) {
			return;
		}
		if (strength > 0) {
			strength--;
			if (strength == 0) {
				Disable();
			}
		}
	}

	public void DisableWithWarning(float warningTime)
	{
		if (!isShieldActive) {
			return;
		}
		InvokeRepeating("blink", 0f, blinkInterval);
		Invoke("Disable", warningTime);
	}

	public void Disable()
	{
		CancelInvoke("blink");
		CancelInvoke("Disable");
		isShieldActive = false;
		show(false);
	}

	void blink()
	{
		if (field != null) {
			field.SetActive(!field.activeSelf);
		}
	}

	void show(bool visible)
	{
		if (field != null) {
			field.SetActive(visible);
		}
	}
}
