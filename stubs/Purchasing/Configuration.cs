// Stand-in for Unity Purchasing (Unity IAP): the store module, the configuration of products, and the
// product catalogue that ships with the game (Resources/IAPProductCatalog.json, empty when none ships).
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        /// <summary>
        /// Both module arguments are ignored here; in Unity IAP they choose and set up the stores
        /// that the builder configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public HashSet<ProductDefinition> products { get { return new HashSet<ProductDefinition>(definitions); } }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductCatalogItem
    {
        public string id;
        public ProductType type;
    }

    public class ProductCatalog
    {
        readonly List<ProductCatalogItem> products = new List<ProductCatalogItem>();

        public ICollection<ProductCatalogItem> allProducts { get { return products.AsReadOnly(); } }

        /// <summary>Reads Resources/IAPProductCatalog.json ({"products": [{"id": ..., "type": ...}]}); with no
        /// such file the catalogue is empty.</summary>
        public static ProductCatalog LoadDefaultCatalog()
        {
            var catalog = new ProductCatalog();
            var asset = Resources.Load<TextAsset>("IAPProductCatalog");
            if (asset == null) return catalog;
            var items = JObject.Parse(asset.text)["products"] as JArray;
            if (items == null) return catalog;
            foreach (var item in items)
            {
                var type = item["type"];
                catalog.products.Add(new ProductCatalogItem
                {
                    id = (string)item["id"],
                    type = type == null ? ProductType.Consumable
                        : type.Type == JTokenType.String ? (ProductType)System.Enum.Parse(typeof(ProductType), (string)type) : (ProductType)(int)type,
                });
            }
            return catalog;
        }
    }
}
