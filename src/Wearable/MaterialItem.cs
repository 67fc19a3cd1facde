using UnityEngine;

namespace Wearable {
    /// <summary>
    /// An item of a MaterialPart: the material put into the part's slot.
    /// </summary>
    [System.Serializable]
    public class MaterialItem {
        public int id;
        public Material material;
    }
}
