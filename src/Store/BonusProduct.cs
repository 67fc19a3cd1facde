/*
 * Product type for stackable bonuses. It reads parameter 0 as the price, 1 as the amount added per
 * purchase, 2 as a unit suffix and 3 as a stock cap, where zero or less means no cap. Buying
 * charges the price through MoneyManager and adds the amount to the product's stored count, which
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
    public class BonusProduct : ProductType
	{

        public Text price;

        public Text unit;

        public Text count;

		public BonusProduct()
		{
		}

		public override void action()
		{
            // At the cap, for example 5 of 5 stored, only an information dialog appears, and both
            // of its callbacks just log.
            if (product.storedCount >= product.getIntParameter(3) && product.getIntParameter(3) > 0)
            {
                ConfirmationManager.instance.Confirm(product.name, "YOU HAVE MAXIMUM OF THIS BONUS.", string.Empty,"OK", buyCanceled, buyCanceled);
            }
            else
            {
                ConfirmationManager.instance.Confirm(product.name, "BUY BONUS?", "CANCEL", "BUY", buyConfirmed, buyCanceled);
            }
        }

        protected void buyConfirmed()
		{
            Debug.Log("STORE: Bonus product buyed.");
            if (MoneyManager.buy(product.getIntParameter(0)))
            {
                product.storedCount += product.getIntParameter(1);
                updateVisual();
            }
        }

        protected void buyCanceled()
		{
            Debug.Log("STORE: Buying of " + name + " was canceled.");
		}

        public override void updateVisual()
		{
            string unit = product.getStringParameter(2);

            price.text = product.getIntParameter(0) + string.Empty;
            this.unit.text = product.getIntParameter(1) + unit;
            // With a cap the count reads stored/cap plus the unit, e.g. 2/5x; without a cap it
            // reads just 2x.
            count.text = product.getIntParameter(3) <= 0 ? product.storedCount + unit : product.storedCount + "/" + product.getIntParameter(3) + unit;
        }

	}
}
