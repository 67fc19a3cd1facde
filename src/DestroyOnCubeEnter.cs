/*
 * On trigger entry, deletes the PartHandler found on the collider or its direct parent, unless
 * that part reports being passed.
 */
using UnityEngine;

public class DestroyOnCubeEnter : MonoBehaviour {

    void OnTriggerEnter(Collider other) {
        var handler = other.GetComponent<PartHandler>();
        if (handler == null && other.transform.parent != null) {
            handler = other.transform.parent.GetComponent<PartHandler>();
        }
        if (handler != null && !handler.isPassed()) {
            handler.delete();
        }

    }
}
