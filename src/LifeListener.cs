using UnityEngine;

public class LifeListener : MonoBehaviour {

	public LifeControl lc;

	Collider mycol;

	// Use this for initialization
	void Start () {
		mycol = GetComponent<Collider>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Reacts to objects on a layer of the layer mask.
	/// </summary>
	void OnCollisionEnter(Collision collider){
		if(((1 << collider.gameObject.layer) & lc.layerToDetect) != 0)
		{
			SetDie(collider.gameObject);
		}
	}
	public void SetTrigger() {
		mycol.isTrigger = true;
	}
	void OnTriggerEnter(Collider collider) {
		if(((1 << collider.gameObject.layer) & lc.layerToDetect) != 0) {
			// Turning the trigger off makes later contact arrive as collisions instead.
			mycol.isTrigger = false;
			SetDie(collider.gameObject);
		}
	}

	void SetDie(GameObject obj) {
		if(lc != null) {
			Debug.Log("dev---LifeListener---SetDie-");
			PartHandler p = obj.GetComponent<PartHandler>();
			// The part handler may sit on the hit object or its parent.
			if(p == null && obj.transform.parent != null) {
				p = obj.transform.parent.GetComponent<PartHandler>();
			}
			lc.die(p);
		}
	}
}
