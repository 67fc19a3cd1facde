/*
 * Tests the in-app store from the menu. OfferLockedGesture opens the Webster preview, goes through
 * the locked-gesture popup and returns that gesture's product button. A purchase made without a
 * hook is declined. BillingTestHooks.NextPurchaseSucceeds makes the next purchase succeed, and
 * that purchase must unlock the gesture and still be there after a restart.
 */
using Beldera.InApp;
using Beldera.Persist;
using Gesturator;
using Popup;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Game.Tests.MenuTests;

namespace Game.Tests
{
    public class PurchaseTests : GameTest
    {
        /// <summary>
        /// Product id of the gesture with code 23, used exactly as the store lists it.
        /// </summary>
        const string Webster = "com.tetrun.gesutre23";

        /// <summary>The menu's store lists the catalog; the locked gesture of the Webster offers its product.</summary>
        static ProductConnector OfferLockedGesture()
        {
            GoTo("menu");
            var store = IAPStoreManager.Instance;
            foreach (var id in new[] { "com.tetrun.premium", "com.tetrun.gestureall", Webster })
                Assert.True(store.GetProduct(id).availableToPurchase);
            PreviewTrick(23, "Webster");
            // A locked trick shows its price and has no buy button.
            Assert.Equal("^ 800", Shown("TrickPrice"));
            Assert.Null(GameObject.Find("BuyTrick"));
            Open("UnlockTrick");
            Assert.Equal("Gesture is locked.", Shown("Header"));
            Open("Yes", 1.5f);
            Assert.Equal("Unlock gesture", Shown("Title"));
            var product = GameObject.Find("GestureProduct").GetComponent<ProductConnector>();
            Assert.Equal(Webster, product.productId);
            Assert.True(product.button.interactable);
            return product;
        }

        [Fact]
        public void UnpaidPurchaseUnlocksNothing()
        {
            OfferLockedGesture();
            Open("GestureProduct");
            Assert.Contains("Purchase of " + Webster + " failed: PaymentDeclined", Log);
            Assert.False(IAPStoreManager.Instance.IsPurchased(Webster));
            // Nothing is stored under the product's stored key, so the Get falls back to 0.
            Assert.Equal(0, PersistData.Instance.Get<int>(IAPStoreManager.ToStoredKey(Webster)));
            Assert.True(Gesture.GetByCode(23).resolveLocked());
            // After the failure the popup stays open.
            Assert.True(PopupWindow.isActive);
        }

        [Fact]
        public void PaidPurchaseUnlocksTheGestureAndPersists()
        {
            var product = OfferLockedGesture();
            BillingTestHooks.NextPurchaseSucceeds(Webster);
            Open("GestureProduct", 1.5f);
            Assert.True(IAPStoreManager.Instance.IsPurchased(Webster));
            Assert.False(Gesture.GetByCode(23).resolveLocked());
            Assert.False(PopupWindow.isActive);
            // After the purchase the product button is disabled and reads Purchased, the trick's
            // buy button appears and the skill's Lock child is gone.
            Assert.False(product.button.interactable);
            Assert.Equal("Purchased", product.priceText.text);
            Assert.NotNull(GameObject.Find("BuyTrick"));
            Assert.Null(GameObject.Find("skill 23/Lock"));

            EndRun();
            Restart();
            Assert.True(IAPStoreManager.Instance.IsPurchased(Webster));
            // Only the bought product is restored after the restart; premium stays unbought.
            Assert.False(IAPStoreManager.Instance.IsPurchased("com.tetrun.premium"));
        }
    }
}
