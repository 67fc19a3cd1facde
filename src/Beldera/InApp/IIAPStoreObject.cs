using UnityEngine.Purchasing;

namespace Beldera.InApp
{
	/// <summary>
	/// An object that shows or sells one in-app product. Registered with IAPStoreManager.AddObject, it is
	/// refreshed when the store initializes and told of the results of purchases of its product.
	/// </summary>
	public interface IIAPStoreObject
	{
		string GetId();
		void UpdateObject(Product product);
		void ProcessPurchase(Product product);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}
}
