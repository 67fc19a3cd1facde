using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Beldera.InApp
{
	/// <summary>
	/// A button that sells one in-app product: a click starts its purchase through IAPStoreManager. The
	/// button can be pressed while the product is on sale and not owned yet; the price text shows the
	/// store's price, or purchasedText once owned.
	/// </summary>
	public class ProductConnector : MonoBehaviour, IIAPStoreObject
	{
		public string productId;
		public Button button;
		public TMP_Text priceText;
		public string purchasedText = "Purchased";
		public UnityEvent onPurchaseComplete2 = new UnityEvent();

		public void Awake()
		{
			button.onClick.AddListener(Purchase);
		}

		public void OnEnable()
		{
			IAPStoreManager.Instance.AddObject(this);
			UpdateObject();
		}

		public void OnDisable()
		{
			IAPStoreManager.Instance.RemoveObject(this);
		}

		public void Purchase()
		{
			IAPStoreManager.Instance.InitiatePurchase(productId);
		}

		public string GetId()
		{
			return productId;
		}

		public void UpdateObject()
		{
			UpdateObject(IAPStoreManager.Instance.GetProduct(productId));
		}

		public void UpdateObject(Product product)
		{
			bool purchased = IAPStoreManager.Instance.IsPurchased(productId);
			button.interactable = product != null && product.availableToPurchase && !purchased;
			priceText.SetTranslatedText(purchased ? purchasedText : product != null ? product.metadata.localizedPriceString : string.Empty);
		}

		public void ProcessPurchase(Product product)
		{
			UpdateObject(product);
			onPurchaseComplete2.Invoke();
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			Debug.LogFormat("Purchase of {0} failed: {1}", productId, reason);
			UpdateObject(product);
		}
	}
}
