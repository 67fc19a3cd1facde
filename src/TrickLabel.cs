/*
 * Turns the shared combo GUI handler on or off through its persistent singleton.
 */
using UnityEngine;
using TMPro;

public class TrickLabel : MonoBehaviour
{
	public TMP_Text trick;
	public TMP_Text score;

	public void show ()
	{
		Singleton<GuiComboHandler, DontDestroyOnLoad>.Instance.active = true;
	}

	public void hide ()
	{
		Singleton<GuiComboHandler, DontDestroyOnLoad>.Instance.active = false;
	}
}
