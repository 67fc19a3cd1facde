/*
 * Handles the runner's death and resurrection. Start attaches a LifeListener to each Listeners
 * collider so that its hits reach die. die lets the shield absorb a hit; otherwise it starts the
 * ragdoll, raises DieStart, slows time and schedules resetSlowmotion, which restores game time and
 * raises EndGame. The Resurrect event runs resurrect, which restores the walk/run animation, the
 * trigger colliders and the renderers. It then places the runner back on the terrain and opens a
 * grace period against further part hits.
 */
using UnityEngine;

using Advanced = AdvancedInspector;

public class DieStart : BelderaEvent<DieStart>{
}
public class PlayerHitted : BelderaEvent<PlayerHitted>{
}
public class LifeControl : MonoBehaviour {
	[Advanced.Group("Nastaveni", 1.0f, 1.0f, 0.0f, 0.3f)]
	public LayerMask layerToDetect;

	[Advanced.Group("Nastaveni", 1.0f, 1.0f, 0.0f, 0.3f)]
	public Collider[] Listeners;

	[Advanced.Group("Nastaveni", 1.0f, 1.0f, 0.0f, 0.3f)]
	public ParticleSystem particle;

	[Advanced.Expandable()]
	[Advanced.Group("Nastaveni", 1.0f, 1.0f, 0.0f, 0.3f)]
	public Renderer[] reference;

	[Advanced.Group("Nastaveni", 1.0f, 1.0f, 0.0f, 0.3f)]
	public float timeWarp = 0.1f;

	[Advanced.Group("Nastaveni", 1.0f, 1.0f, 0.0f, 0.3f)]
	public float timeWarpTransitionDuration = 0.2f;

	[Advanced.Group("Nastaveni", 1.0f, 1.0f, 0.0f, 0.3f)]
	public float resetSlowmotionAfter = 0.3f;

	/// <summary>
	/// Seconds after resurrect during which hits from a PartHandler are ignored; hits without a
	/// part still kill.
	/// </summary>
	[Advanced.Group("Nastaveni", 1.0f, 1.0f, 0.0f, 0.3f)]
	public float safeTimeAfterRessurect = 3f;

	[Advanced.Group("Nastaveni", 1.0f, 1.0f, 0.0f, 0.3f)]
	public float fadeSpeed = 1f;

	[Advanced.Group("Nastaveni", 1.0f, 1.0f, 0.0f, 0.3f)]
	public float blendOffset = 0.3f;
	public bool dieT;

	bool hitted;

	MotionControl mc;
	RagdollControl ragdoll;

	public Transform physicsCube;
	ShieldField shield;

	/// <summary>
	/// Starting at -10 keeps the grace window (ending at -7 s with the default 3) closed from level
	/// start.
	/// </summary>
	private float resurrectTime = -10f;

	// Use this for initialization
	void Start () {
		shield = GetComponent<ShieldField>();
		foreach(var col in Listeners) {
			LifeListener trig = col.gameObject.AddComponent<LifeListener>();
			trig.lc = this;
			col.isTrigger = true;
			col.GetComponent<Rigidbody>().isKinematic = true;
			
		}
		LevelOperations.Instance.subscribe<Resurrect>(resurrect);
		mc = GetComponent<MotionControl>();
		ragdoll = GetComponent<RagdollControl>();
		AddDynamicToReference();
	}

	/// <summary>
	/// Appends renderers of every Wearable2.Part child, inactive ones included, so hiding and
	/// showing covers worn parts too.
	/// </summary>
	private void AddDynamicToReference() {
		System.Collections.Generic.List<Renderer> rList = new System.Collections.Generic.List<Renderer>(reference);
		foreach(Beldera.Wearable2.Part p in transform.GetComponentsInChildren(typeof(Beldera.Wearable2.Part), true)) {
			Renderer r = p.GetComponent<Renderer>();
			if(r!= null) {
				rList.Add(r);
			}
		}
		reference = rList.ToArray();
	}

	public void hit(){
		die(null);
	}
	
	void sendEnd() {
		LevelOperations.Instance.call<EndGame>(EndGame.Default);
	}

	PartHandler lastHitted;

	public void die(PartHandler hittedBy ) {
		if(hittedBy != null) {
			hittedBy.delete();
		}
		// A runner already dying takes no further hit.
		if(hitted) {
			return;
		}
		// hit() passes null and so bypasses this grace check.
		if(Time.timeSinceLevelLoad < resurrectTime + safeTimeAfterRessurect && hittedBy != null) {
			return;
		}
		if(shield.isShieldActive) {
			shield.Hit();
			LevelOperations.Instance.call<PlayerHitted>(PlayerHitted.Default);
			return;
		}
		
		if(ragdoll != null) {
			ragdoll.enableRagdoll();
		}
		

		LevelOperations.Instance.call<DieStart>(DieStart.Default);

		TimeScaler.Instance.setTime(timeWarp, timeWarpTransitionDuration);
		// Scheduled in real time so that the slowed time scale does not stretch the delay.
		Invoker.InvokeDelayed(resetSlowmotion,resetSlowmotionAfter, TimeType.RealTime);

		mc.enabled = false;
		hitted = true;
		// resurrect reuses the x and z of this position.
		storedPos = transform.position;
		
	}

	void dieDelayled() {
		particle.Emit(600);
		hideReference();
	}

	Vector3 storedPos;
	public void resurrect() {
		resurrectTime = Time.timeSinceLevelLoad;
		if(lastHitted != null && physicsCube != null) {
			lastHitted.GetComponent<MeshRenderer>().enabled = true;
			lastHitted.GetComponent<MeshCollider>().enabled = true;

			physicsCube.GetComponent<MeshRenderer>().enabled = false;
			physicsCube.GetComponent<MeshCollider>().enabled = false;
			physicsCube.GetComponent<Rigidbody>().isKinematic = true;
		}
		mc.setForceSpeed(0);
		mc.animator.CrossFade(MotionControl.walkRunState, 0);
		if(ragdoll != null) {
			ragdoll.enableRagdoll(false);
		}
		
		foreach(Collider col in Listeners) {
			// Trigger mode is restored because LifeListener turns it off on a hit.
			col.isTrigger = true;
		}
		hideReference(true);
		
		Vector3 player = storedPos;
		// The height is the block height times the terrain level at the runner's current step.
		player.y = Level.Instance.blockHeight * Level.Instance.terrain.terrain[mc.terrain.playerPos];
		
		mc.enabled = true;
		mc.setAngle(1);
		Level.Instance.playerTr.position = player;
		hitted = false;
	}

	void hideReference(bool show = false) {
		foreach(Renderer rend in reference) {
			rend.enabled = show;
		}
		SoundEffectPlayer.Instance.play(SoundEffectPlayer.Effect.debug, 1f);
		Debug.DrawLine(transform.position, transform.position + Vector3.up*10f, Color.red);
	}

	void resetSlowmotion() {
		TimeScaler.resetToGameTime(0.001f);
		sendEnd();
	}
}
