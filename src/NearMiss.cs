using UnityEngine;
using PridaVia;

public class NearMissEnd : BelderaEvent<NearMissEnd> { }
public class NearMissStart : BelderaEvent<NearMissStart> { }

/// <summary>
/// Tracks a possible near miss while a falling part stays in this trigger during the Playing phase.
/// With detectOnly off, it also slows time and blends the camera.
/// </summary>
public class NearMiss : MonoBehaviour
{
	public bool detectOnly = true;
	public float bulletTime = 0.5f;
	public float targetCamera = 0.2f;
	bool possibleNearMiss;
	MotionControl mc;
	PredictionCircleTerrainScanner terrain;
	RagdollControl ragdoll;
	ActiveColumns columns;
	/// <summary>
	/// Starts at 100 so the first stay frame never counts as moving away.
	/// </summary>
	float lastDisance = 100f;
	PartHandler handler;

	void Start()
	{
		mc = Level.Instance.player.GetComponent<MotionControl>();
		terrain = Level.Instance.player.GetComponent<PredictionCircleTerrainScanner>();
		ragdoll = mc.GetComponent<RagdollControl>();
	}

	public bool IsMissing()
	{
		return possibleNearMiss;
	}

	void OnTriggerEnter(Collider other)
	{
		if (LevelStats.Instance.gamePhase == GamePhases.Playing)
		{
			if (!detectOnly)
			{
				CircleCamera.Instance.setup.targetBlend = targetCamera;
				TimeScaler.Instance.setTime(bulletTime);
			}
			if (!possibleNearMiss)
			{
				possibleNearMiss = true;
				CLogger.Log<NearMiss>("started");
				columns = Level.Instance.terrain.activeColumns;
				handler = other.GetComponent<PartHandler>();
				ragdoll.enabled = true;
				lastDisance = 100;
				LevelOperations.Instance.call<NearMissStart>(NearMissStart.Default);
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		// The check is delayed so a last OnTriggerStay can still end the miss first; a second call
		// does nothing once it has ended.
		Invoke("nearMissCheck", 0.1f);
	}

	void OnTriggerStay(Collider other)
	{
		if (possibleNearMiss)
		{
			Vector3 otherPos = other.transform.position;
			// Distance is measured on the ground plane only; height is dropped.
			otherPos = new Vector3(otherPos.x, 0, other.transform.position.z);
			Vector3 thisPos = transform.position;
			thisPos = new Vector3(thisPos.x, 0, transform.position.z);
			float thisDistance = Vector3.Distance(otherPos, thisPos);
			// Ends when the game leaves Playing, when the part moves away and is no longer first
			// in the player's column queue, or when it reports passed.
			if (LevelStats.Instance.gamePhase != GamePhases.Playing || (handler != null && columns != null && 
				((thisDistance > lastDisance && columns.activeFallings[mc.stepCorrected].Peek() != handler) || handler.isPassed())))
			{
				nearMissCheck();
			}
			lastDisance = thisDistance;
		}
	}

	void nearMissCheck()
	{
		// Acts only on the first call after a start; later calls are ignored.
		if (possibleNearMiss && LevelStats.Instance.gamePhase == GamePhases.Playing)
		{
			ragdoll.enabled = false;
			if (!detectOnly)
			{
				TimeScaler.resetToGameTime();
				CircleCamera.Instance.setup.targetBlend = 0;
			}
			possibleNearMiss = false;
			CLogger.Log<NearMiss>("ended");
			LevelOperations.Instance.call<NearMissEnd>(NearMissEnd.Default);
		}
	}

	void nearMissText()
	{
	}
}
