/*
 * Describes a prefab part to spawn under a parent structure item, optionally only for one
 * category, and whether later parts are skipped once it spawns. The inspector's parent choices
 * come from the static parents list, which every instance shares.
 */
using System;
using System.Collections.Generic;


namespace Beldera.Wearable2 {

    [Serializable]
    public class SpawnablePart {
        [AdvancedInspector.Restrict("possibleNames", AdvancedInspector.RestrictDisplay.Toolbox)]
        [AdvancedInspector.Expandable(false)]
        public StructureItem parentId;
        public Part prefab;
        public Category onlyWithCategory;
        public bool skipNextPartsIfSpawned;
        [UnityEngine.HideInInspector]
        public static List<StructureItem> parents;
        
        public List<StructureItem> possibleNames() {
            return parents;
        }
    }
}
