/*
 * Keeps the player's coin balance as an int under the "money" key in PersistData and offers
 * checked purchases, silent purchases, grants and a forced overwrite.
 */
using Beldera.Persist;
namespace Beldera.Money
{
	public class MoneyManager
	{
		public const string moneyKey = "money";
		public const string buySound = "buyDone";
		/// <summary>
		/// Set by every buy call so that the parameterless addCoins, handed to the dialog as a
		/// callback, can reach the menu later.
		/// </summary>
		private static MenuOperations mo;

		public static bool buy(int price)
		{
			mo = UnityEngine.Object.FindObjectOfType<MenuOperations>();
			int currentMoney = PersistData.Instance.Get<int>(moneyKey);
			// With price 500 and a balance of 300, the dialog receives the shortfall of 200, and
			// the balance is left unchanged.
			if (price > currentMoney)
			{
				Confirmator.ConfirmationManager.instance.Confirm("Not enough money", "You need {0} more to buy.|" + (price-currentMoney), "Go back", "Get coins",
				                                                 addCoins,
				                                                 cancel);
				return false;
			}
			PersistData.Instance.Set(moneyKey,currentMoney - price);
			SoundEffectPlayer.Instance.play(buySound);
			return true;
		}

		public static void cancel()
		{
			
		}

		/// <summary>
		/// Same check and deduction as buy, but with no dialog and no sound.
		/// </summary>
		public static bool ForceBuy(int price)
		{
			int currentMoney = PersistData.Instance.Get<int>(moneyKey);
			if (price > currentMoney)
			{
				return false;
			}
			PersistData.Instance.Set(moneyKey,currentMoney - price);
			return true;
		}

		public static int GetMoneyAmount()
		{
			return PersistData.Instance.Get<int> (moneyKey);
		}

		public static void SetForceMoney(int money)
		{
			PersistData.Instance.Set<int> (moneyKey, money, true, Source.UserChange, true);
		}

		public static void addCoins(int value, bool forceSave = true)
		{
			// The increment is saved at once unless forceSave is false, in which case it stays
			// unsaved until a later Save.
			PersistData.Instance.Increment (moneyKey, value);
			if (forceSave) {
				PersistData.Instance.Save (false);
			}
		}

		public static void addCoins()
		{
			if (mo != null) {
				mo.InvokeOperation (MenuOperation.GetMoreCoinsPopup);
			}
		}
	}
}
