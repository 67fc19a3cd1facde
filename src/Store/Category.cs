/*
 * Store item that groups other items. Its children list is not serialized: afterRestore rebuilds
 * it empty, items add themselves as they attach, and it is kept ordered by position. Clicking the
 * category's rendered button asks StoreGui to show this category's container.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Store
{
    [Serializable]
    public class Category : Item
    {

        [NonSerialized]
        public List<Item> childrens;
        public RectTransform UIChildrensRepresentation;

        public Category(StoreManager store, int id, string name, string icon, int parent, int position) : base(store, id, name, icon, parent, position)
        {
            // Reusing afterRestore gives both new and deserialized categories a fresh children
            // list.
            afterRestore(store);
        }

        public override void afterRestore(StoreManager store)
        {
            base.afterRestore(store);
            childrens = new List<Item>();
        }

        public void addAssChildren(Item cat, bool sort)
        {
            childrens.Add(cat);
            if (sort) {
                sortChildrends();
            }
        }

        public void sortChildrends()
        {
            // List.Sort is not stable, so children that share a position may come out in any
            // order.
            childrens.Sort((pair1, pair2) => pair1.position.CompareTo(pair2.position));
        }

        protected override void actionButton()
        {
            storeGui.showCategory(id);
        }

        public override GuiData render(Vector3 position, Transform parent, StoreGui storeGui)
        {
            GuiData gd = render(position, parent, storeGui.prefabs.category, storeGui);
            updateVisual();
            return gd;
        }
    }
}
