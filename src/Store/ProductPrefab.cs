using System;
using UnityEngine;

namespace Store
{
    /// <summary>
    /// The prefab that renders products of the named product type.
    /// </summary>
    [Serializable]
    public struct ProductPrefab
    {
        public string name;
        public GameObject prefab;
    }
}
