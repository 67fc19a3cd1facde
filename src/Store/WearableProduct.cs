/*
 * Product type for one-time purchases. Parameter 0 is the price, and the stored count is 0 while
 * unowned and 1 once bought. Buying charges the price through MoneyManager, and setting the count
 * saves the store.
 */
using Beldera;
using Beldera.Money;
using Confirmator;
using UnityEngine;
using UnityEngine.UI;
using Beldera.Gem;

namespace Store
{
    public class WearableProduct : ProductType
	{

        public Text price;

		public Image background;

        private bool isApplicationQuitting;

		public WearableProduct()
		{
		}

		/// <summary>
		/// Offers an item that is not owned yet; buying it charges its price (parameter 0).
		/// </summary>
		public override void action()
		{
			// Owned items and free ones, meaning a count other than 0 or a price of 0 or less,
			// open no dialog.
			if (product.storedCount == 0 && product.getIntParameter(0) > 0)
			{
				ConfirmationManager.instance.Confirm(product.name, "BUY ITEM?", "CANCEL", "BUY", buyConfirmed, buyCanceled);
			}
		}

		public void focus()
		{
		}

		public void buy()
		{            
        }

		private void take()
		{
		}

		private void OnDisable()
		{
		}

		private void OnEnable()
		{
		}

		private void OnApplicationQuit()
		{
			isApplicationQuitting = true;
		}

		protected void buyConfirmed()
		{
            if (MoneyManager.buy(product.getIntParameter(0)))
            {
                product.storedCount = 1;
                updateVisual();
                Debug.Log("STORE: " + name + " was buyed.");
            }
        }

		protected void buyCanceled()
		{
            Debug.Log("STORE: Buying of " + name + " was canceled.");
		}

		public override void updateVisual()
		{
            // Shows "free" for price 0, the price with a dollar sign while unowned, and
            // "purchased" after buying; owned and free items share one colour, and unowned priced
            // items get the other.
            price.text = product.getIntParameter(0) == 0 ? "free" : product.storedCount == 0 ? "$ " + product.getIntParameter(0) : "purchased";
            price.color = product.storedCount != 0 || product.getIntParameter(0) == 0 ? new Color(0, 180, 0) : new Color(254, 165, 255) ;
		}

	}
}
