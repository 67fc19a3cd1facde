using UnityEngine;

namespace Wearable {
    /// <summary>
    /// An item of an ObjectPart: the prefab spawned for it, under parent or else under the part's
    /// default parent.
    /// </summary>
    [System.Serializable]
    public class ObjectItem {
        public int id;
        public GameObject prefab;
        public Transform parent;
    }
}
