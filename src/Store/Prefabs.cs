/*
 * Serialized prefab set for the store GUI: the category button, the list container, and product
 * prefabs looked up by type name, where the first matching name wins and no match gives null.
 */
using System;
using UnityEngine;

namespace Store
{
    [Serializable]
    public struct Prefabs
    {
        public GameObject category;
        public GameObject listContainer;

        [SerializeField]
        public ProductPrefab[] products;

        public GameObject getProductPrefab(string name)
        {
            foreach (ProductPrefab prefab in products) {
                if (prefab.name.Equals(name))
                {
                    return prefab.prefab;
                }
            }
            return null;
        }
    }
}
