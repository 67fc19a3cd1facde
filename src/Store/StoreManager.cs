/*
 * Awake calls base.Awake first, then parses the catalogue text asset. It builds every category and
 * links them to parents in a second pass. It then builds products, which each restore their owned
 * count from PersistData. Counts are written back only when saveData is called. The root list
 * holds top-level items kept in position order.
 */
using System.Collections.Generic;
using Beldera.Persist;
using Newtonsoft.Json;
using UnityEngine;

namespace Store
{
    /// <summary>
    /// The store's catalogue, read from the "store" data file, with the owned count of each product
    /// kept in PersistData under countKey plus the product id.
    /// </summary>
    public class StoreManager : Singleton<StoreManager, DontDestroyOnLoad>
    {
        /// <summary>
        /// The file name and the count key prefix are both "store". Product 12's count lives under
        /// the key "store12".
        /// </summary>
        public const string catalogueFile = "store";
        public const string countKey = "store";

        public string storeName;
        public Dictionary<int, Category> categories = new Dictionary<int, Category>();
        public Dictionary<int, Product> products = new Dictionary<int, Product>();
        public List<Item> root = new List<Item>();

        private class Entry
        {
            public int id;
            public string name;
            public string icon;
            public int parent;
            public int position;
            public string productType;
            public string parameters;
        }

        private class Catalogue
        {
            public string storeName;
            public Entry[] categories;
            public Entry[] products;
        }

        protected override void Awake()
        {
            base.Awake();
            // Resources.Load returns null when no asset named "store" exists, and reading .text on
            // it then throws.
            var catalogue = JsonConvert.DeserializeObject<Catalogue>(Resources.Load<TextAsset>(catalogueFile).text);
            storeName = catalogue.storeName;
            foreach (var entry in catalogue.categories)
            {
                // Dictionary.Add throws on a duplicate id. The same holds for products below.
                categories.Add(entry.id, new Category(this, entry.id, entry.name, entry.icon, entry.parent, entry.position));
            }
            // Linking runs only after every category is in the dictionary.
            foreach (var category in categories.Values)
            {
                category.attachToParent();
            }
            foreach (var entry in catalogue.products)
            {
                var product = new Product(this, entry.productType, entry.id, entry.parent, entry.name, entry.icon, entry.parameters, entry.position);
                products.Add(product.id, product);
                product.afterRestore(this);
                // The count is restored after afterRestore has run for this product.
                product.restoreCount(PersistData.Instance.Get<int>(countKey + product.id));
            }
        }

        public Category getCategoryById(int id)
        {
            Category category;
            // Returns null when the id is unknown. getProduct does the same.
            categories.TryGetValue(id, out category);
            return category;
        }

        public Product getProduct(int id)
        {
            Product product;
            products.TryGetValue(id, out product);
            return product;
        }

        public void addToRoot(Item item)
        {
            root.Add(item);
            // The list is re-sorted after every add. List.Sort is not stable, so items with equal
            // positions may change order.
            root.Sort((a, b) => a.position.CompareTo(b.position));
        }

        public void saveData()
        {
            foreach (var product in products.Values)
            {
                // Writes storedCount for every product under the same keys that Awake reads.
                PersistData.Instance.Set(countKey + product.id, product.storedCount);
            }
        }
    }
}
