/*
 * Store item that can be bought. productType selects both the prefab and its ProductType
 * component, which handles clicks and visuals. stringParameters holds pipe-separated values that
 * the typed getters read by index. storedCount is the owned amount: every change to it saves the
 * store, while restoreCount sets it without saving.
 */
using System;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

namespace Store
{
    [Serializable]
    public class Product : Item
    {

        public string productType;
        private int _storedCount;
        public string stringParameters;
        
        [NonSerialized]
        public string[] parameters;

        [NonSerialized]
        public ProductType type;

        public Product(StoreManager store, string productType, int id, int category, string name, string icon, string parameters, int position = 0) : base(store, id, name, icon, category, position)
        {
            this.productType = productType;
            this.stringParameters = parameters;
        }

        /// <summary>
        /// True once a StoreManager has been assigned, either by the constructor or by
        /// afterRestore.
        /// </summary>
        public bool IsConnected()
        {
            return store != null;
        }

        public override void afterRestore(StoreManager store)
        {
            base.afterRestore(store);
            // Parameters are parsed before attachToParent adds the product to its category.
            parseParameters(stringParameters);
            attachToParent();
        }

        public int storedCount
        {
            get
            {
                return _storedCount;
            }
            set
            {
                if (_storedCount == value)
                {
                    return;
                }
                CLogger.LogFormat("#store# setting value {0} on product {1}", value, name);
                _storedCount = value;
                // Falls back to the StoreManager singleton so that a change is saved even when no
                // store reference was set.
                if (store == null)
                {
                    store = StoreManager.Instance;
                }
                store.saveData();
            }
        }

        public void restoreCount(int value)
        {
            _storedCount = value;
            // type is set only by render, so before rendering only the count changes.
            if (type != null)
            {
                updateVisual();
            }  
        }

        public override GuiData render(Vector3 position, Transform parent, StoreGui storeGui)
        {
            GuiData data = render(position, parent, storeGui.prefabs.getProductPrefab(productType), storeGui);
            // Links the instance's ProductType back to this product, which its action and
            // updateVisual read.
            type = UIRepresentation.GetComponent<ProductType>();
            if (type == null)
            {
                Debug.LogError("STORE: Prefab for product of type " + productType + " doesn't have ProductType script attached!");
            }
            else
            {
                type.product = this;
            }
            updateVisual();
            return data;
        }

        public override void updateVisual()
        {
            base.updateVisual();
            type.updateVisual();
        }

        protected override void actionButton()
        {
            type.action();
        }

        public void parseParameters(string par)
        {
            if (par != null)
            {
                // For example, "100|5|x|10" yields four entries, and getIntParameter(1) returns 5.
                parameters = par.Split('|');
            }
        }

        public float getFloatParameter(int id)
        {
            if (!parCheck(id))
            {
                return 0f;
            }
            float f = 0f;
            // Parsing follows the current culture; text that fails to parse gives 0.
            float.TryParse(parameters[id], out f);
            return f;
        }

        public string getStringParameter(int id)
        {
            if (!parCheck(id))
            {
                return string.Empty;
            }
            return parameters[id];
        }

        public int getIntParameter(int id)
        {
            if (!parCheck(id))
            {
                return 0;
            }
            int i = 0;
            int.TryParse(parameters[id], out i);
            return i;
        }

        private bool parCheck(int id)
        {
            if (parameters == null)
            {
                // Splitting an empty string gives one empty entry, so index 0 then returns an
                // empty string or 0.
                parseParameters(string.Empty);
            }
            // Any index past the end logs a message and makes the getter return its default: 0, 0f
            // or an empty string.
            if (id >= parameters.Length)
            {
                Debug.Log("Parameter " + id + " doesn't exist. Correct Format is: tbd");
                return false;
            }
            return true;
        }
    }
}
