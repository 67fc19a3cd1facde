/*
 * A component that tags a scene object with an item id; the Item reference is not serialized and
 * is set at runtime.
 */
using UnityEngine;


namespace Beldera.Wearable2 {
	public class Part: MonoBehaviour {
        public int itemId;
        [HideInInspector]
        [System.NonSerialized]
        public Item i;
    }
}
