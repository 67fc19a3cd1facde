using UnityEngine;

/// <summary>
/// The warning over one step of the ring that a piece is about to fall there: play shows it on
/// top of the step's predicted column for showTime seconds, then it goes back up out of sight.
/// WarningControl makes one for each step, turned to its step.
/// </summary>
public class PartWarning : MonoBehaviour
{
	[HideInInspector]
	public TerrainGenerator terrainGenerator;
	[HideInInspector]
	public int id;
	public float showTime = 1f;
	/// <summary>
	/// Height at which a warning is out of sight.
	/// </summary>
	public float hiddenHeight = 100f;

	public void play()
	{
		transform.position = new Vector3(0f, terrainGenerator.terrain[id] * Level.Instance.blockHeight, 0f);
		CancelInvoke("hide");
		Invoke("hide", showTime);
	}

	void hide()
	{
		transform.position = new Vector3(0f, hiddenHeight, 0f);
	}
}
