/*
 * Singleton registry of store sprites keyed by name. getIcon searches linearly and returns the
 * first match, or logs a warning and returns null when the name is absent; Item.icon tries again
 * on later reads.
 */
using System;
using UnityEngine;

namespace Store
{
    public class StoreIcons : Singleton<StoreIcons>
    {
        public Icon[] icons;

        public Sprite getIcon(string name)
        {
            foreach (Icon ic in icons)
            {
                if (ic.name.Equals(name))
                {
                    return ic.icon;
                }
            }
            Debug.LogWarning("STORE: Icon " + name + " is missing!!!");
            return null;
        }

        void Update()
        {
        }

    }

    [Serializable]
    public struct Icon
    {
        public string name;
        public Sprite icon;

        public Icon(string name, Sprite icon)
        {
            this.name = name;
            this.icon = icon;
        }
    }
}
