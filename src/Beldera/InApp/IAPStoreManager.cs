/*
 * Wraps Unity IAP in one process-wide instance that loads the default product catalog, starts
 * purchasing with every catalog product and acts as the store listener. Ownership of
 * non-consumables is kept in the nonConsumable dictionary and mirrored to persistent flags keyed
 * by ToStoredKey. OnInitialized rebuilds both from the flags and from receipts, and it re-runs
 * whenever one of those flags changes. Outside the editor, purchases are checked against their
 * receipts before being recorded, forwarded to registered store objects with the same product ID
 * and reported as custom events. Initialize must run before InitiatePurchase or GetProduct can
 * reach the store.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;
using System.Collections.Generic;
using Beldera.JSONBase;
using Beldera.Money;
using Beldera.Persist;

namespace Beldera.InApp
{
	public class IAPStoreManager : IStoreListener
	{
		const string STORE_PREFIX = "iap_";
		public const string SAVED_STATUS_PART_STRIP = "com.tetrun.";
		/// <summary>
		/// Created when the class is first used, so the catalog is loaded at that point, before any
		/// Initialize call.
		/// </summary>
		static IAPStoreManager instance = new IAPStoreManager();

		ProductCatalog catalog;

		private List<IIAPStoreObject> activeObjects = new List<IIAPStoreObject>();

		// Unity IAP objects 
		protected IStoreController controller;
		protected IExtensionProvider extensions;

		public Dictionary<string, bool> nonConsumable = new Dictionary<string, bool>();
		public Dictionary<string, SKU> products = new Dictionary<string, SKU>();

		public NonConsumableStatusChanged nonConsumableStatusChanged;
		/// <summary>
		/// Static so the persistence subscription in OnInitialized happens once, however often
		/// initialization re-runs.
		/// </summary>
		static bool callbackInitialized = false;
		static List<string> persistCallback = new List<string>();
		/// <summary>
		/// Frame of the last completed OnInitialized, used to skip repeat runs within one frame.
		/// </summary>
		static int lastFrameLoaded;

		/// <summary>
		/// The persistence key is STORE_PREFIX plus the ID with every occurrence of
		/// SAVED_STATUS_PART_STRIP removed; for example SAVED_STATUS_PART_STRIP + "noads" becomes
		/// "iap_noads".
		/// </summary>
		public static string ToStoredKey(string key)
		{
			return STORE_PREFIX + key.Replace(SAVED_STATUS_PART_STRIP, string.Empty);
		}

		IAPStoreManager()
		{
			catalog = ProductCatalog.LoadDefaultCatalog();
			nonConsumable = new Dictionary<string, bool>();
			// One SKU per catalog ID; a repeated ID overwrites the earlier entry.
			foreach (var item in catalog.allProducts)
				products[item.id] = new SKU(item.id);
		}

		/// <summary>
		/// Starts Unity IAP with every product of the catalog; the store answers to this manager.
		/// </summary>
		public void Initialize()
		{
			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach (var item in catalog.allProducts)
				builder.AddProduct(item.id, item.type);
			UnityPurchasing.Initialize(this, builder);
		}

		public static IAPStoreManager Instance
		{
			get
			{
				return instance;
			}
		}

		public IStoreController StoreController
		{
			get
			{
				return controller;
			}
		}

		public IExtensionProvider ExtensionProvider
		{
			get
			{
				return extensions;
			}
		}

		public bool HasProductInCatalog(string productID)
		{
			// Checks the locally loaded catalog, so it works before the store has initialized.
			foreach (var item in catalog.allProducts)
			{
				if (item.id == productID)
					return true;
			}
			return false;
		}

		public Product GetProduct(string productID)
		{
			// controller is set only by OnInitialized, so this returns null until the store has
			// initialized.
			if (controller != null)
				return controller.products.WithID(productID);
			return null;
		}


		/// <summary>
		/// Only interface for purchsing. Not direct with IAP.
		/// </summary>
		/// <param name="product">Product.</param>
		public bool IsPurchased(string product)
		{
			// Owned when a purchase through the store saved its flag, or when UE.ASDK recorded it.
			return Singleton<PersistData, DontDestroyOnLoad>.Instance.Get<int>(ToStoredKey(product)) == 1 || UE.ASDK.instance.check_isPurchased(product);
		}

		public void AddObject(IIAPStoreObject obj)
		{
			// No duplicate check: an object added twice receives UpdateObject and ProcessPurchase
			// twice.
			activeObjects.Add(obj);
		}

		public void RemoveObject(IIAPStoreObject obj)
		{
			activeObjects.Remove(obj);
		}



		public void InitiatePurchase(string productID)
		{
			if (controller == null)
			{
				Debug.LogError("Purchase failed because Purchasing was not initialized correctly");
				return;
			}
			controller.InitiatePurchase(productID);
		}

		#region IStoreListener
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			// Skips a run when one already completed in this frame after the subscription was
			// made, so several flag changes in one frame rebuild the state once; frame 0 is never
			// treated as already loaded.
			if (
				lastFrameLoaded > 0 &&
				lastFrameLoaded == Time.frameCount &&
				callbackInitialized
				)
				return;

			this.controller = controller;
			this.extensions = extensions;

			// Keys are collected only on the first run, for the one-time subscription below; later
			// runs leave the list empty.
			if (persistCallback == null)
				persistCallback = new List<string>();
			else
				persistCallback.Clear();


			foreach (var p in controller.products.all)
			{
				if (p.definition.type == ProductType.NonConsumable)
				{
					var key = ToStoredKey(p.definition.id);
					if (!callbackInitialized)
						persistCallback.Add(key);
					// A product counts as owned if its flag was saved as 1 or the store holds a
					// receipt for it. Writing the result back means a receipt seen once becomes a
					// persisted flag, and a product with neither is stored as 0.
					bool purchased = Singleton<PersistData, DontDestroyOnLoad>.Instance.Get<int>(key) == 1 || controller.products.WithID(p.definition.id).hasReceipt;
					if (nonConsumable.ContainsKey(p.definition.id))
						nonConsumable[p.definition.id] = purchased;
					else
						nonConsumable.Add(p.definition.id, purchased);
					Singleton<PersistData, DontDestroyOnLoad>.Instance.Set(key, purchased ? 1 : 0);
				}
			}

			if (!callbackInitialized)
			{
				// Any change to one of these flags calls ReloadInitiailzation, which repeats this
				// method.
				Singleton<PersistData, DontDestroyOnLoad>.Instance.Subscribe(ReloadInitiailzation, persistCallback.ToArray());
				callbackInitialized = true;
			}

			foreach (IIAPStoreObject obj in activeObjects)
			{
				obj.UpdateObject(controller.products.WithID(obj.GetId()));
			}

			lastFrameLoaded = Time.frameCount;
		}

		/// <summary>
		/// Re-runs initialization with the stored controller and extensions, so flag changes from
		/// persistence refresh nonConsumable and the registered objects.
		/// </summary>
		void ReloadInitiailzation(Source source)
		{
			OnInitialized(controller, extensions);
		}

		/// <summary>
		/// Only logs; controller stays null, so InitiatePurchase keeps refusing and GetProduct
		/// returns null.
		/// </summary>
		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.LogError(String.Format("Purchasing failed to initialize. Reason: {0}", error.ToString()));
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			bool validPurchase = true;
			// Receipt validation is skipped in the editor, so every editor purchase is accepted.
			if (!Application.isEditor)
			{
				// receipt validation
				var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
				// Validate throws IAPSecurityException when the receipt fails the check against
				// the Google Play and Apple tangle data and this application's identifier.
				try
				{
					var result = validator.Validate(e.purchasedProduct.receipt);
					// For informational purposes, we list the receipt(s)
					Debug.Log("Receipt is valid. Contents:");
					foreach (IPurchaseReceipt productReceipt in result)
					{
						Debug.Log(productReceipt.productID);
						Debug.Log(productReceipt.purchaseDate);
						Debug.Log(productReceipt.transactionID);
					}
				}
				catch (IAPSecurityException)
				{
					Debug.Log("Invalid receipt, not unlocking content");
					validPurchase = false;
					OnPurchaseFailed(e.purchasedProduct, PurchaseFailureReason.SignatureInvalid);

					Beldera.Gameserver.API.CustomEvent("purchase_receipt_failed",
					                            new Dictionary<string, object> {
						{ "product", e.purchasedProduct.definition.id },
						{ "transaction", e.purchasedProduct.transactionID },
						{ "price",  e.purchasedProduct.metadata.localizedPrice.ToString() },
						{ "currency",e.purchasedProduct.metadata.isoCurrencyCode },
						{"platform",Application.platform},
						{"type",typeof(StandardPurchasingModule).Name }
					});

					// Returning Complete tells Unity IAP the transaction is finished, so the store
					// does not deliver it again, although nothing was granted.
					return PurchaseProcessingResult.Complete;
				}
				// On Android, a receipt that passed validation is still rejected when its
				// transaction ID does not contain "GPA", and it is handled like an invalid
				// receipt.
				if (Application.platform == RuntimePlatform.Android &&
				    !e.purchasedProduct.transactionID.Contains("GPA"))
				{
					Beldera.Gameserver.API.CustomEvent("purchase_receipt_failed",
					                            new Dictionary<string, object> {
						{ "product", e.purchasedProduct.definition.id },
						{ "transaction", e.purchasedProduct.transactionID },
						{ "price",  e.purchasedProduct.metadata.localizedPrice.ToString() },
						{ "currency",e.purchasedProduct.metadata.isoCurrencyCode },
						{"platform",Application.platform},
						{"type",typeof(StandardPurchasingModule).Name }
					});
					validPurchase = false;
					OnPurchaseFailed(e.purchasedProduct, PurchaseFailureReason.SignatureInvalid);
					return PurchaseProcessingResult.Complete;
				}
			}

			// Only non-consumables are recorded here; consumables are just forwarded to their
			// store objects.
			if (e.purchasedProduct.definition.type == ProductType.NonConsumable)
			{
				if (nonConsumable.ContainsKey(e.purchasedProduct.definition.id))
				{
					nonConsumable[e.purchasedProduct.definition.id] = true;
				}
				else
				{
					nonConsumable.Add(e.purchasedProduct.definition.id, true);
				}
				Singleton<PersistData, DontDestroyOnLoad>.Instance.Set(ToStoredKey(e.purchasedProduct.definition.id), 1);
			}

			foreach (IIAPStoreObject obj in activeObjects)
			{
				// Every matching object is notified, unlike OnPurchaseFailed, which stops at the
				// first.
				if (obj.GetId() == e.purchasedProduct.definition.id)
				{
					obj.ProcessPurchase(e.purchasedProduct);
				}
			}
			// Reported for every accepted purchase, including all editor purchases.
			Beldera.Gameserver.API.CustomEvent("purchase_local_processed",
			                            new Dictionary<string, object> {
						{ "product", e.purchasedProduct.definition.id },
						{ "transaction", e.purchasedProduct.transactionID },
						{ "price",  e.purchasedProduct.metadata.localizedPrice.ToString() },
						{ "currency",e.purchasedProduct.metadata.isoCurrencyCode },
						{"platform",Application.platform},
						{"type",typeof(StandardPurchasingModule).Name }
					});

			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			// Only the first registered object with the product's ID is told.
			foreach (IIAPStoreObject obj in activeObjects)
			{
				if (obj.GetId() == product.definition.id)
				{
					obj.OnPurchaseFailed(product, reason);
					break;
				}
			}
		}
		#endregion
	}
}
