/*
 * Bundles this object's transform and the front, top and rear mesh filters into one
 * TripleSideObject, built on first access and reused afterwards.
 */
using UnityEngine;

public class TripleSideComponent : MonoBehaviour {
	public Transform front;
	public Transform rear;
	public Transform top;


	TripleSideObject _references;
	public TripleSideObject references {
		get {
			if (_references == null) {
				// The front, top and rear fields must be assigned before first access; the
				// arguments go in front, top, rear order.
				_references = new TripleSideObject(transform,front.GetComponent<MeshFilter>(),top.GetComponent<MeshFilter>(),rear.GetComponent<MeshFilter>());
			}
			return _references;
		}
	}

}
