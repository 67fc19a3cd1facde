/*
 * Base class for store entries, identified by id and placed by parent category id and position.
 * After loading, afterRestore reconnects the StoreManager and attachToParent files the item under
 * its category or the root. StoreGui later calls render, which instantiates a prefab and wires its
 * name text, icon, click handler and next pointer into guiData; updateVisual then fills them in.
 * Items also convert to their id as an int and compare equal to it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Store
{
    [Serializable]
    public class Item : IConvertible, IEquatable<int>
    {

        public int id;
        public string name;
        private Sprite _icon;
        public string iconName;
        /// <summary>
        /// Id of the owning category; zero or below puts the item in the store's root list.
        /// </summary>
        public int parent;
        /// <summary>
        /// Sort key among siblings, compared in Category.sortChildrends.
        /// </summary>
        public int position;
        protected StoreManager store;

        [NonSerialized]
        public Transform UIRepresentation;

        private bool attached = false;

        [NonSerialized]
        protected StoreGui storeGui;

        [NonSerialized]
        public GuiData guiData = new GuiData();

        public Item(StoreManager store, int id, string name, string icon, int parent, int position)
        {
            this.store = store;
            this.id = id;
            this.name = name;
            this.parent = parent;
            this.position = position;
            this.iconName = icon;
        }

        public virtual void afterRestore(StoreManager store)
        {
            this.store = store;
        }

        public Sprite icon
        {
            get
            {
                // Loads the sprite lazily, only while playing and only for a non-empty icon name.
                // A failed lookup stays null and is tried again on the next read.
                if (_icon == null && Application.isPlaying && iconName != string.Empty)
                {
                    _icon = StoreIcons.Instance.getIcon(iconName);
                }
                return _icon;
            }
            set
            {
                _icon = value;
            }
        }

        public virtual void attachToParent()
        {
            // Relies on getCategoryById finding the parent category; every addition re-sorts that
            // category's children.
            if (parent > 0)
            {
                store.getCategoryById(parent).addAssChildren(this, true);
            }
            else
            {
                store.addToRoot(this);
            }
            attached = true;
        }

        public virtual Category getParent()
        {
            return store.getCategoryById(parent);
        }

        protected virtual GuiData render(Vector3 position, Transform parent, GameObject prefab, StoreGui storeGui)
        {
            // Fetches the sprite again on every render, replacing any cached one.
            icon = StoreIcons.Instance.getIcon(iconName);
            this.storeGui = storeGui;
            UIRepresentation = UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity).transform;
            UIRepresentation.SetParent(parent);
            UIRepresentation.localScale = Vector3.one;
            // The first item in a list gets Vector3.zero and sits at the container's local origin.
            // Later items receive the world position of the previous item's next pointer.
            if (position == Vector3.zero)
            {
                UIRepresentation.localPosition = position;
            }
            else {
                UIRepresentation.position = position;
            }

            Transform trans;

            // The name and icon are searched at any depth. nextPointer and actionButton are found
            // with Transform.Find, which takes a child path relative to the instance.
            trans = FindChild(storeGui.itemRenderrer.name, UIRepresentation);
            guiData.name = trans.GetComponent<Text>();

            trans = FindChild(storeGui.itemRenderrer.icon, UIRepresentation);
            guiData.image = trans.GetComponent<Image>();

            Transform nextPointer = UIRepresentation.Find(storeGui.itemRenderrer.nextPointer);
            guiData.actionButton = UIRepresentation.Find(storeGui.itemRenderrer.actionButton).GetComponent<Button>();
            // The listener calls the virtual actionButton, so a subclass override decides what a
            // click does.
            guiData.actionButton.onClick.AddListener(delegate () { actionButton(); });
            guiData.nextPointer = (RectTransform)nextPointer;

            return guiData;
        }

        private Transform FindChild(string name, Transform t)
        {
            // Depth-first search that checks the transform itself before its children and returns
            // the first match, or null when no name matches.
            if (t.name == name)
            {
                return t;
            }
            else {
                foreach (Transform t2 in t)
                {
                    Transform found = FindChild(name, t2);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        protected virtual void actionButton()
        {
            Debug.LogWarning("STORE: a Item " + this.name + " doesn't have any action defined.");
        }

        public virtual void updateVisual()
        {
            // The null checks let prefabs without a name text or icon image still render.
            if (guiData.name != null)
            {
                guiData.name.text = name;
            }
            if (guiData.image != null)
            {
                guiData.image.sprite = icon;
            }
        }

        public virtual GuiData render(Vector3 position, Transform parent, StoreGui storeGui)
        {
            // The base version logs a warning and throws NotSupportedException, so every item type
            // StoreGui renders must override it, as Category and Product do.
            Debug.LogWarning("JE POTREBA IMPLEMENTOVAT RENDER METODU PRO NEKTERY Z PRVKU OBCHODU !!!");
            throw new NotSupportedException();
        }

        public override string ToString()
        {
            return id + " - " + name;
        }

        public override int GetHashCode()
        {
            // The hash and the int Equals both use the id alone.
            return id;
        }

        public TypeCode GetTypeCode()
        {
            // Only the boolean, Int32, Int64 and provider-aware string conversions succeed, giving
            // true, the id, the id and the name; every other conversion throws
            // InvalidCastException.
            return TypeCode.Object;
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            return true;
        }

        public byte ToByte(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public char ToChar(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public double ToDouble(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public short ToInt16(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public int ToInt32(IFormatProvider provider)
        {
            return id;
        }

        public long ToInt64(IFormatProvider provider)
        {
            return id;
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public float ToSingle(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public string ToString(IFormatProvider provider)
        {
            return name;
        }

        public bool Equals(int other)
        {
            return other == id;
        }
    }
}
