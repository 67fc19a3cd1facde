/*
 * A part that swaps one material slot of a renderer between items chosen by id. A preview id
 * overrides the default until resetToDefault clears it. Because it is a struct, calls on a copy
 * change only that copy's preview state.
 */
using UnityEngine;

namespace Wearable {
    [System.Serializable]
    public struct MaterialPart: Part {
        public string name;
        public Renderer renderer;
        public int index;
        private int itemToPreview;
        /// <summary>
        /// An id not found in items leaves defaultItem unchanged, but the preview is still cleared
        /// and the part reapplied.
        /// </summary>
        public int defItem {//for serialization
            get {
                return defaultItem;
            }
            set {
                foreach (MaterialItem item in items) {
                    if (item.id == value) {
                        defaultItem = value;
                    }
                }
                resetToDefault();
            }
        }
        public int defaultItem;
        public MaterialItem[] items;
        public string getName() {
            return name;
        }

        public bool previewItem(int id) {
            foreach (MaterialItem materialItem in items) {
                if (materialItem.id == id) {
                    itemToPreview = id;
                    updatePart();
                    return true;
                }
            }
            return false;
        }

        public void updatePart() {
            // Example: preview 0 uses defaultItem; preview 7 uses item 7. If no item matches, the
            // renderer is left as it is.
            int toUse = itemToPreview > 0 ? itemToPreview : defaultItem;
            foreach (MaterialItem materialItem in items) {
                if (materialItem.id == toUse) {
                    // The sharedMaterials getter returns a copy, so the changed array must be
                    // assigned back; this changes the materials shared by every user of them.
                    Material[] mats = renderer.sharedMaterials;
                    mats[index] = materialItem.material;
                    renderer.sharedMaterials = mats;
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
