/*
 * On each TerrainFloorCompleted event, this lifts the object to the next floor height and replays
 * its animation. Plays are kept at least minTimeBetween apart: early events are queued and retried
 * through Invoke.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;

public class NextLevelReached : MonoBehaviour {

	private Queue<TerrainFloorCompleted> waiting = new Queue<TerrainFloorCompleted>();
	private TrickManager manager;
	private GuiUpdatableText text;
	private float lastInvoked;
	public Transform root;
	public float minTimeBetween = 1.0f;
	public float offset = 1.0f;
	public string sound;

	Animation anim;
	private int heightCounter;

	// Use this for initialization
	void Start () {
		manager = Level.Instance.player.GetComponent<TrickManager>();
		LevelOperations.Instance.subscribe<TerrainFloorCompleted>(animate);	
		text = GuiUpdatableText.getById("universal");
		anim = GetComponent<Animation>();
		transform.SetParent(root);
	}
	
	private void animateWaiting() {
		if(waiting.Count > 0) {
			animate(waiting.Dequeue());
		}
	}

	private void animate(TerrainFloorCompleted data) {	
		// Example: lastInvoked 10, minTimeBetween 1, now 10.4 queues the event and retries after 1
		// - 0.4 + 0.01 = 0.61s, when the check passes.
		if((lastInvoked + minTimeBetween) > Time.timeSinceLevelLoad) {
			waiting.Enqueue(data);
			Invoke("animateWaiting", (minTimeBetween - (Time.timeSinceLevelLoad - lastInvoked) + 0.01f));
			return;
		}
		// Example: heightCounter 2, offset 1, blockHeight 0.5 gives y = 1.5.
		transform.localPosition = new Vector3(transform.localPosition.x, ((float)heightCounter + offset) * Level.Instance.blockHeight, transform.localPosition.z);
		// Rewinds the clip so each replay starts from the beginning.
		anim[anim.clip.name].normalizedTime = 0;
		if(!string.IsNullOrEmpty(sound)) {
			SoundEffectPlayer.Instance.play(sound);
		}
		anim.Play();
		lastInvoked = Time.timeSinceLevelLoad;
		heightCounter++;
	}
}
