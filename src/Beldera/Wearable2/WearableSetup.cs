/*
 * Describes the shared wearable setup asset: its layers and a reference transform hierarchy
 * flattened into name and path entries. GetReferenceStructure walks refernceStructure and caches
 * the list, rebuilding it only when the referenced object's name differs from the cached name.
 * afterLoad fires each time Unity deserializes the asset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Beldera.Wearable2
{
    [Serializable]
    public class StructureItem
    {
        public string name;
        public string pathName;
        public StructureItem(string name, string pathName)
        {
            this.name = name;
            this.pathName = pathName;
        }
        public override string ToString()
        {
            return name;
        }
    }


    [CreateAssetMenu(fileName = "Wearable setup", menuName = "Beldera/Wearable 2/global setup")]
    public class WearableSetup : ScriptableObject, ISerializationCallbackReceiver
    {
        public UnityEvent afterLoad = new UnityEvent();
        public GameObject refernceStructure;
        private string lastStruct = string.Empty;
        [SerializeField]
        public Layer[] layers;

        List<StructureItem> _struct;
        public List<StructureItem> GetReferenceStructure()
        {
            if (_struct == null || !lastStruct.Equals(refernceStructure.name)){

                _struct = new List<StructureItem>();
                AddToDict(refernceStructure.transform, string.Empty);
                lastStruct = refernceStructure.name;
            }
            return _struct;
        }

        private void AddToDict(Transform tr, string prefix, int deep = 0)
        {
            // Depth-first walk where children of the root get no root prefix: root R with child A
            // and grandchild B yields paths R, A and A/B, matching Transform.Find relative to the
            // root.
            _struct.Add(new StructureItem(tr.name, prefix + tr.name));

            for (int i = 0; i < tr.childCount; i++) {
                if (deep == 0) {
                    AddToDict(tr.GetChild(i), prefix, deep + 1);
                } else {
                    AddToDict(tr.GetChild(i), prefix + tr.name + "/", deep + 1);
                }
            }
        }

        public void OnBeforeSerialize()
        { }


        public void OnAfterDeserialize()
        {
            afterLoad.Invoke();
        }
    }
}
