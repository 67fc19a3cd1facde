/*
 * Shows one of several prefabs on a transform by id, with a preview id that overrides the default
 * until reset. Each update destroys the current instance, then instantiates the chosen item's
 * prefab under that item's parent or, if it has none, under defParent, with the local position,
 * rotation and scale reset. Setting defItem accepts only ids present in items and then reapplies
 * the part.
 */
using UnityEngine;
using UnityEngine.Events;
namespace Wearable {
    [System.Serializable]
    public struct ObjectPart: Part {
        public string name;
        public Transform defParent;
        public int defItem {//for serialization
            get {
                return defaultItem;
            }
            set {
                // An unknown id leaves defaultItem unchanged, but the part is still reset and
                // rebuilt.
                foreach (ObjectItem item in items) {
                    if (item.id == value) {
                        defaultItem = value;
                    }
                }
                resetToDefault();
            }
        }
        public int defaultItem;
        private int itemToPreview;
        GameObject itemInstance;
        public ObjectItem[] items;

        public string getName() {
            return name;
        }

        public bool previewItem(int id) {
            foreach (ObjectItem objectItem in items) {
                if (objectItem.id == id) {
                    itemToPreview = id;
                    updatePart();
                    return true;
                }
            }
            return false;
        }

        public void updatePart() {
            // The previous instance is always destroyed first, so choosing an item with no prefab,
            // or an id with no match, leaves nothing shown.
            UnityEngine.Object.Destroy(itemInstance);
            int toUse = itemToPreview > 0 ? itemToPreview : defaultItem;
            foreach (ObjectItem objectItem in items) {
                if (objectItem.id == toUse) {
                    if (objectItem.prefab != null) {
                        itemInstance = GameObject.Instantiate(objectItem.prefab);
                        // The parent is set before the local values so they apply relative to the
                        // new parent.
                        itemInstance.transform.parent = objectItem.parent == null ? defParent : objectItem.parent;
                        itemInstance.transform.localPosition = Vector3.zero;
                        itemInstance.transform.localRotation = Quaternion.identity;
                        itemInstance.transform.localScale = Vector3.one;
                    }
                    break;
                }
            }
        }
      

        public void resetToDefault() {
            itemToPreview = 0;
            updatePart();
        }
    }

}
