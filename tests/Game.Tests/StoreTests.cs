/*
 * Exercise the coin wallet, the store screens, the bonus pack rules and the bonus button through
 * the running game, driving the UI by button name and stepping the engine loop between clicks.
 * Coin amounts are checked against MoneyManager after every purchase, so each test follows one
 * running balance from start to end. The pack tests depend on product 17 being the Destroy bonus
 * and product 40 being the Cap.
 */
using Beldera.Money;
using Bonusator;
using Confirmator;
using Store;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StoreTests : GameTest
    {
        static string Header { get { return GameObject.Find("Header").GetComponent<TMP_Text>().text; } }

        /// <summary>
        /// Runs a frame before the click so freshly shown UI exists to be found, and a frame after
        /// so the click's handlers have run before the caller asserts.
        /// </summary>
        static void Choose(string button)
        {
            EngineLoop.Run(1);
            Assert.True(Host.Program.Click(button));
            EngineLoop.Run(1);
        }

        [Fact]
        public void WalletChargesOnlyWhatItHoldsAndOffersCoins()
        {
            GoTo("menu");
            MoneyManager.addCoins(100);
            Assert.True(MoneyManager.buy(30));
            Assert.Equal(70, MoneyManager.GetMoneyAmount());
            // With 70 held, ForceBuy of 71 also fails, so being short by a single coin is enough
            // to refuse.
            Assert.False(MoneyManager.ForceBuy(71));
            Assert.False(MoneyManager.buy(500));
            Assert.Equal(70, MoneyManager.GetMoneyAmount());
            EngineLoop.Run(1);
            // The refused buy of 500 leaves a shortfall of 500 - 70 = 430, and the message naming
            // it appears only after a frame has run.
            Assert.Equal("You need 430 more to buy.", GameObject.Find("Text").GetComponent<TMP_Text>().text);
            Choose("Get coins");
            Assert.Equal("Coins", GameObject.Find("StoreHeader").GetComponent<Text>().text);

            var operations = new GameObject("Wallet").AddComponent<MoneyOperations>();
            // Charging 100 while holding 70 leaves 0 rather than a negative balance.
            operations.chargeCoins(100);
            Assert.Equal(0, MoneyManager.GetMoneyAmount());
            operations.SetMinMoneyLevel(40);
            // A second, lower floor of 10 does not pull the balance back down from the 40 set by
            // the first call.
            operations.SetMinMoneyLevel(10);
            Assert.Equal(40, MoneyManager.GetMoneyAmount());
            Assert.Equal("40 coins", GameObject.Find("Coins").GetComponent<TMP_Text>().text);
        }

        [Fact]
        public void StoreSellsPacksCoinsAndClothesAndRebuilds()
        {
            GoTo("menu");
            MoneyManager.addCoins(300);
            Choose("Store");
            Assert.Equal("Store", GameObject.Find("StoreHeader").GetComponent<Text>().text);
            Choose("Bonuses");
            Choose("Destroy");
            Assert.Equal("BUY BONUS?", GameObject.Find("Text").GetComponent<TMP_Text>().text);
            Choose("Yes");
            var destroy = StoreManager.Instance.getProduct(17);
            Assert.Equal(3, destroy.storedCount);
            // 300 at the start minus the pack price leaves 250, and storedCount goes from 0 to 3,
            // which the label shows against a maximum of 9.
            Assert.Equal(250, MoneyManager.GetMoneyAmount());
            Assert.Equal("3/9x", ((BonusProduct)destroy.type).count.text);

            var gui = Object.FindObjectOfType<StoreGui>();
            gui.showCategory(2);
            Choose("500 coins");
            Choose("Yes");
            // The coin pack adds 500 to 250, and the cap then costs 750 - 550 = 200.
            Assert.Equal(750, MoneyManager.GetMoneyAmount());
            gui.showCategory(3);
            Choose("Cap");
            Choose("Yes");
            Assert.Equal(550, MoneyManager.GetMoneyAmount());
            Assert.Equal("purchased", ((WearableProduct)StoreManager.Instance.getProduct(40).type).price.text);

            // The store is torn down and rebuilt with a frame after each step, so the Bonuses
            // category and its product clones must be created again from scratch.
            gui.destroyStore();
            EngineLoop.Frame();
            gui.showStore(1);
            EngineLoop.Frame();
            Assert.Equal("Bonuses", GameObject.Find("StoreHeader").GetComponent<Text>().text);
            Assert.NotNull(GameObject.Find("Bonuses/BonusProduct(Clone)"));

            EndRun();
            // The counts read after the restart must match those bought before it, so purchases
            // outlive a restart.
            Restart();
            Assert.Equal(3, StoreManager.Instance.getProduct(17).storedCount);
            Assert.Equal(1, StoreManager.Instance.getProduct(40).storedCount);
        }

        [Fact]
        public void MaximumPackStopsBuying()
        {
            GoTo("menu");
            MoneyManager.addCoins(1000);
            // Setting storedCount to 9 reaches the limit shown as "3/9x" above, so the buy is
            // refused with an info box and no coins are taken.
            StoreManager.Instance.getProduct(17).storedCount = 9;
            Choose("Store");
            Choose("Bonuses");
            Choose("Destroy");
            Assert.Equal("YOU HAVE MAXIMUM OF THIS BONUS.", GameObject.Find("Text").GetComponent<TMP_Text>().text);
            Choose("Ok");
            Assert.Equal(1000, MoneyManager.GetMoneyAmount());
        }

        [Fact]
        public void BonusSetupLimitsPricesAndUpgradesByTheStoredCount()
        {
            GoTo("menu");
            var pause = Resources.Load<BonusSetup>("Bonuses/Pause");
            Assert.Equal(3, pause.GetLimit());
            Assert.Equal(100, pause.GetNextPrice());
            Assert.Equal(1, pause.GetNextDeltaIncrement());
            pause.Product.storedCount = 4;
            // With four upgrades bought, the expected limit is the base of 3 plus the increments
            // 1, 1, 2 and 2, and the next price rises from 100 to 400.
            Assert.Equal(3 + 1 + 1 + 2 + 2, pause.GetLimit());
            Assert.Equal(400, pause.GetNextPrice());
            // Two calls move storedCount only from 4 to 5, so Upgrade stops at the last step and
            // progress is then full.
            pause.Upgrade();
            pause.Upgrade();
            Assert.Equal(5, pause.Product.storedCount);
            Assert.False(pause.Increasable());
            Assert.Equal(1f, pause.GetProgress());
            // A setup whose storeId names no product reports zero progress instead of failing.
            var unsold = ScriptableObject.CreateInstance<BonusSetup>();
            unsold.storeId = 99;
            Assert.Equal(0f, unsold.GetProgress());
        }

        [Fact]
        public void BonusButtonGreysOutAtZero()
        {
            GoTo("menu");
            var go = new GameObject("Bonus");
            var button = go.AddComponent<BonusButton>();
            go.AddComponent<Button>();
            button.icon = go.AddComponent<Image>();
            button.count = new GameObject("Count").AddComponent<Text>();
            button.setCount(3);
            // The count is written with a smaller X, and a count of zero disables the button and
            // halves the icon alpha.
            Assert.Equal("3<size=30>X</size>", button.count.text);
            Assert.True(button.button.interactable);
            button.setCount(0);
            Assert.Equal("0<size=30>X</size>", button.count.text);
            Assert.False(button.button.interactable);
            Assert.Equal(0.5f, button.icon.color.a);
        }
    }
}
