/*
 * Component wrappers that expose MoneyManager's balance changes as instance methods taking one
 * int.
 */
using Beldera.Money;
using Beldera.Persist;
using UnityEngine;

namespace Beldera.Money
{
	public class MoneyOperations : MonoBehaviour 
	{
		public void addCoins(int value)
		{
			MoneyManager.addCoins (value);
		}

		public void chargeCoins(int value)
		{
			int currentMoney = MoneyManager.GetMoneyAmount ();
			// Clamped at zero: a balance of 100 charged 150 becomes 0. Unlike buy, the charge
			// never fails.
			PersistData.Instance.Set(MoneyManager.moneyKey, Mathf.Max(0, currentMoney - value));
		}

		public void SetMinMoneyLevel(int value)
		{
			// Only raises the balance; a balance already above value is kept.
			if (MoneyManager.GetMoneyAmount () < value) {
				MoneyManager.SetForceMoney (value);
			}
		}
	}
}
