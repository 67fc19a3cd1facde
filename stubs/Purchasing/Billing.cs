// Stand-in for Unity Purchasing (Unity IAP): the store behind UnityPurchasing.Initialize. It answers unpaid:
// every purchase fails with PaymentDeclined unless a test's own call (BillingTestHooks) lets one through, and
// then the purchase carries a store receipt that the game validates as written. Answers come within the call.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        /// <summary>Sets up the store with the builder's products and answers OnInitialized; with no products
        /// it answers OnInitializeFailed(NoProductsAvailable), as the store does.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var definitions = builder.products;
            if (definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var controller = new StoreController(listener, definitions.Select(d => Billing.Owned(d)));
            listener.OnInitialized(controller, new Extensions());
        }
    }

    sealed class Extensions : IExtensionProvider { }

    /// <summary>The store's memory of the run: products bought through a test hook keep their receipt.</summary>
    static class Billing
    {
        internal static readonly Dictionary<string, KeyValuePair<string, string>> owned = new Dictionary<string, KeyValuePair<string, string>>();

        internal static Product Owned(ProductDefinition definition)
        {
            var product = new Product(definition);
            KeyValuePair<string, string> purchase;
            if (definition.type != ProductType.Consumable && owned.TryGetValue(definition.id, out purchase))
            {
                product.transactionID = purchase.Key;
                product.receipt = purchase.Value;
            }
            return product;
        }
    }

    sealed class StoreController : IStoreController
    {
        readonly IStoreListener listener;
        readonly ProductCollection collection;

        internal StoreController(IStoreListener listener, IEnumerable<Product> products)
        {
            this.listener = listener;
            collection = new ProductCollection(products);
        }

        public ProductCollection products { get { return collection; } }

        public void InitiatePurchase(string productId)
        {
            var product = collection.WithID(productId);
            if (product == null)
            {
                Debug.LogWarning("Unable to purchase unknown product with id: " + productId);
                listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable)) { availableToPurchase = false },
                    PurchaseFailureReason.ProductUnavailable);
                return;
            }
            InitiatePurchase(product);
        }

        public void InitiatePurchase(Product product)
        {
            var purchase = BillingTestHooks.Take(product.definition.id);
            if (purchase == null)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.transactionID = purchase.Value.Key;
            product.receipt = purchase.Value.Value;
            if (product.definition.type != ProductType.Consumable) Billing.owned[product.definition.id] = purchase.Value;
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}
