/*
 * Abstract behaviour on a product prefab, driven by its product. Product.render assigns the
 * product, or Start fetches it from StoreManager when productIdToLoad is positive. Subclasses
 * implement action for clicks and updateVisual for display.
 */
using Beldera;
using Beldera.Money;
using Confirmator;
using UnityEngine;
using UnityEngine.UI;
using Beldera.Gem;

namespace Store
{
    public abstract class ProductType : MonoBehaviour
    {

        public static Param[] PARAMS = new Param[] { };

        private Product _product;
        public bool hasproduct;
        public int productIdToLoad;

        public Product product
        {
            get
            {
                return _product;
            }
            set
            {
                // The flag turns true on any assignment, including a null from a failed lookup in
                // Start.
                hasproduct = true;
                _product = value;
            }
        }

        public void Start()
        {
            if (productIdToLoad > 0)
            {
                product = StoreManager.Instance.getProduct(productIdToLoad);
                if (product == null)
                {
                    Debug.LogWarningFormat("STORE: id {0} not found in store on game object {1}", productIdToLoad, gameObject.name);
                }
            }
        }        

        public abstract void action();

        public abstract void updateVisual();

    }
}
