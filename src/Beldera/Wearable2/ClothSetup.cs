/*
 * Keeps the list of items for one wearable setup, each item tied to one of the setup's layers, and
 * lets callers look items up, add them or remove them. byLayers builds a map from layer to items
 * the first time it is read and keeps it, so items added or deleted later are not reflected in it.
 * GetItem searches by id: in the editor a missing id with a layer given creates a new item, while
 * in a player build a missing id throws. After loading, each item gets its owning setup back, and
 * its layer is assigned either at once or later through setup.afterLoad when the setup's layers
 * are not loaded yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Beldera.Wearable2 {
    public abstract class ClothSetup : ScriptableObject, ISerializationCallbackReceiver {
        public WearableSetup setup;

        public int[] defaultIds;

        [HideInInspector]
        public abstract Dictionary<int, string> ids { get; }
        public Item[] items;

        public abstract void updateIds();

        private Dictionary<Layer, List<Item>> _byLayers = null;

        /// <summary>
        /// Each layer gets an empty list first, so layers without items still appear as keys. Every
        /// item's layer must be one of setup.layers, otherwise the indexer on the next loop throws.
        /// </summary>
        public Dictionary<Layer, List<Item>> byLayers {
            get {
                if (_byLayers == null) {
                    _byLayers = new Dictionary<Layer, List<Item>>();
                    for (int i = 0; i < setup.layers.Length; i++) {
                        _byLayers.Add(setup.layers[i], new List<Item>());
                    }
                    for (int i = 0; i < items.Length; i++) {
                        _byLayers[items[i].layer].Add(items[i]);
                    }
                }
                return _byLayers;
            }
        }
        [AdvancedInspector.Inspect()]
        public WearableComponent[] usedIn {
            get {
                return FindObjectsOfType<WearableComponent>();
            }
        }

        /// <summary>
        /// Linear search on id only; the item's layer is ignored.
        /// </summary>
        public bool hasItem(int id) {
            for (int i = 0; i < items.Length; i++) {
                if (items[i].id == id) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the array with one extra element, then calls updateIds so the subclass
        /// refreshes its id-to-name map.
        /// </summary>
        public Item AddItem(int id, Layer layer) {
            List<Item> list = new List<Item>(items);
            Item newIt = new Item(this, id, layer);
            list.Add(newIt);
            items = list.ToArray();
            Debug.Log("#wearable# Item added.");
            updateIds();
            return newIt;
        }

        /// <summary>
        /// Item does not override Equals, so List.Remove matches by reference; an item not in the
        /// array leaves it unchanged.
        /// </summary>
        public void DeleteItem(Item item) {
            List<Item> list = new List<Item>(items);
            list.Remove(item);
            items = list.ToArray();
        }

        /// <summary>
        /// Example: id 5 stored on layer A, asked with layer B, throws; asked with a null layer, it
        /// is returned. Not found: the editor with a layer creates it, the editor without a layer
        /// returns null after a warning, and a player build throws.
        /// </summary>
        public Item GetItem(int id, Layer layer = null) {
            Item toReturn = null;
            for (int i = 0; i < items.Length; i++) {
                if (items[i].id == id) {
                    if (items[i].layer != layer && layer != null) {
                        throw new System.Exception(string.Format("#Wearable# Wrong layer, item ({0}) {1} is on layer {2}", id, items[i].name, items[i].layer));
                    }
                    toReturn = items[i];
                    break;
                }
            }
            if (toReturn == null) {
                if (Application.isEditor) {
                    if (layer != null) {
                        toReturn = AddItem(id, layer);
                    }
                } else {
                    throw new System.Exception(string.Format("#Wearable# Item with id ({0}) doesn't exist in {1}.", id, ToString()));
                }
            }
            if (toReturn == null)
                Debug.LogWarningFormat("#Wearable# Trying to load unexisting item with id {0}.", id);
            return toReturn;
        }

        public void OnAfterDeserialize() {
            for (int i = 0; i < items.Length; i++) {
                items[i].context = this;
                // A null layers array means the setup has not loaded yet, so layer assignment is
                // deferred to its afterLoad event.
                if (setup.layers == null) {
                    setup.afterLoad.AddListener(items[i].assignLayer);
                } else {
                    items[i].assignLayer();
                }
            }
        }

        public void OnBeforeSerialize() {
        }
    }

    [Serializable]
    public class AdditionalStamp {
        public Texture2D texture;
        public Rect clip;
        public Vector2 offset;
        public Vector2 scale;
        public float corelation = 0.5f;
        public float rotation;
    }
}
