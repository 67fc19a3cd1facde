using System;

namespace Store
{
    /// <summary>
    /// Names of the child objects in an item prefab that hold its name, icon, next-item pointer and
    /// action button.
    /// </summary>
    [Serializable]
    public class ItemRenderer
    {
        public string name;
        public string icon;
        public string nextPointer;
        public string actionButton;
    }
}
