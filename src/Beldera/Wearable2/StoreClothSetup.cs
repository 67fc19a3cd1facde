/*
 * A cloth setup whose id-to-name map is built from the store's products whose productType is
 * "WearableProduct". The map is rebuilt from the store when it is missing or older than ten
 * seconds of real time.
 */
using AdvancedInspector;
using System.Collections.Generic;
using UnityEngine;


namespace Beldera.Wearable2 {
    [CreateAssetMenu(fileName = "cloth setup", menuName = "Beldera/Wearable 2/cloth setup")]
    public class StoreClothSetup : ClothSetup {
        Dictionary<int, string> _ids;
        public float lastLoad;

        public override Dictionary<int, string> ids {
            get {
                // Example: built at 100 s, reads up to 110 s reuse it, and the first read after
                // that rebuilds it and sets lastLoad again.
                if (_ids == null || lastLoad + 10 < Time.realtimeSinceStartup) {
                    _ids = new Dictionary<int, string>();
                    Dictionary<int, Store.Product> products = Store.StoreManager.Instance.products;
                    foreach (var item in products) {
                        if (item.Value.productType.Equals("WearableProduct")) {
                            _ids.Add(item.Key, item.Value.name);
                        }
                    }
                    lastLoad = Time.realtimeSinceStartup;
                }
                return _ids;
            }
        }

        /// <summary>
        /// Clears the map and its timestamp, then reads ids so the rebuild happens now rather than
        /// on the next access.
        /// </summary>
        public override void updateIds() {
            lastLoad = 0;
            _ids = null;
            int l = ids.Count;
        }
    }
}
