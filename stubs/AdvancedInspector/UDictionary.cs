// Replacement for AdvancedInspector's UDictionary: a Dictionary that the engine can serialize, its pairs
// kept in two lists while it is stored.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdvancedInspector
{
    [Serializable]
    public class UDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
    {
        [SerializeField] List<TKey> keys = new List<TKey>();
        [SerializeField] List<TValue> values = new List<TValue>();

        public void OnBeforeSerialize()
        {
            keys = new List<TKey>(Keys);
            values = new List<TValue>(Values);
        }

        public void OnAfterDeserialize()
        {
            if (keys == null || values == null) return;
            for (int i = 0; i < keys.Count && i < values.Count; i++) this[keys[i]] = values[i];
        }
    }
}
