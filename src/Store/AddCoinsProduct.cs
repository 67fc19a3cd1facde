/*
 * Store product type that grants coins. A click shows a confirmation dialog, and confirming adds
 * the amount in product parameter 1 to the balance through MoneyManager without charging anything.
 */
using Beldera;
using Beldera.Money;
using Confirmator;
using UnityEngine;
using UnityEngine.UI;
using Beldera.Gem;

namespace Store
{
    public class AddCoinsProduct : ProductType
    {

        public AddCoinsProduct()
        {
        }

        public override void action()
        {
          // Both callbacks go to ConfirmationManager; buyCanceled only logs.
          ConfirmationManager.instance.Confirm("WARNING", "In App doesn't implemented yet.", "CANCEL", "(DEBUG) OK", buyConfirmed, buyCanceled);
        }

        protected void buyConfirmed()
        {
            Debug.Log(product.getIntParameter(1));
            MoneyManager.addCoins(product.getIntParameter(1), true);
        }

        protected void buyCanceled()
        {
            Debug.Log("STORE: Buying of " + name + " was canceled.");
        }

        public override void updateVisual()
        {
        }
    }
}
