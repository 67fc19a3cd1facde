/*
 * Describes one entry of a cloth setup: id, display name, texture, colours, priority, category,
 * optional physics parts and an optional extra stamp. The Layer reference is not serialized.
 * Instead its name is stored in layerName before saving and looked up again among
 * context.setup.layers after loading or when afterLoad fires. physics and stamp are the conditions
 * that the Inspect attributes use to show the physics and stamp sections. Items order by priority.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using AdvancedInspector;
namespace Beldera.Wearable2 {
    [Serializable]
    public class Item : ISerializationCallbackReceiver, IComparable<Item> {
        [HideInInspector]
        [NonSerialized]
        public Layer layer;
        [HideInInspector]
        [SerializeField]
        string layerName;
        [HideInInspector]
        [Group("Item info")]
        [ReadOnly]
        public int id;
        [HideInInspector]
        [Group("Item info")]
        [ReadOnly]
        public string name;
        [Group("Item info")]
        [HideInInspector]
        [ReadOnly]
        public ClothSetup context;
        public Texture2D texture;
        public int priority;
        public Category category;
        public bool hasPhysicsPart = false;
        [Inspect("physics")]
        public SpawnablePart[] physicsObject;
        public bool hasAditionalStamp = false;
        [SerializeField]
        public RealLink[] promoLinks;
        [Serializable]
        public class RealLink {
            public string url;
            public Color color;
            public Sprite icon;
        }

        public Color color = Color.white;
        public Color color2 = Color.black;
        public Color color3 = Color.black;
        [Inspect("stamp")]
        [DisplayAsParent]
        public AdditionalStamp stampSetup = new AdditionalStamp();
        /// <summary>
        /// Creates item of given setup on given layer, name is taken from setup ids
        /// </summary>
        public Item(ClothSetup context, int id, Layer layer) {
            this.context = context;
            this.id = id;
            this.layer = layer;
            // When the id has no entry in the setup's ids, name stays null.
            if (context.ids.ContainsKey(id)) {
                name = context.ids[id];
            }
        }

        bool physics() {
            return hasPhysicsPart;
        }

        bool stamp() {
            return hasAditionalStamp;
        }

        [Inspect]
        public void delete() {
            context.DeleteItem(this);
        }
        public override string ToString() {
            return string.Format("[{0}-{1}] {2}", layer == null ? "" : layer.name, id, name);
        }


        public void OnBeforeSerialize() {
            // With no layer, the stored name is cleared. A layer with an empty name keeps the
            // previously stored name instead of overwriting it.
            layerName = (layer != null ? ((layer.name != string.Empty) ? layer.name : layerName) : string.Empty);
        }

        /// <summary>
        /// The first layer whose name equals layerName wins. If the setup or its layers are
        /// missing, or no name matches, layer keeps its current value.
        /// </summary>
        public void assignLayer() {
            if (context.setup != null && context.setup.layers != null) {
                for (int i = 0; i < context.setup.layers.Length; i++) {
                    if (context.setup.layers[i].name.Equals(layerName)) {
                        layer = context.setup.layers[i];
                        break;
                    }
                }
            }
        }
        public void OnAfterDeserialize() {
            assignLayer();
        }

        /// <summary>
        /// A null other sorts before this item. Otherwise a lower priority comes first, e.g.
        /// priority 1 against 3 gives a negative result.
        /// </summary>
        public int CompareTo(Item other) {
            if (other == null)
                return 1;
            else
                return this.priority.CompareTo(other.priority);
        }
    }
}
