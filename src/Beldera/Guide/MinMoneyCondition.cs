/*
 * Guide gate that passes once the money amount reaches minMoneyToContinue, inclusive.
 */
using UnityEngine;
using Beldera.Money;

namespace Beldera.Guide
{
	public class MinMoneyCondition : GuideCondition
	{
		public int minMoneyToContinue;

		public override bool Result()
		{
			return MoneyManager.GetMoneyAmount() >= minMoneyToContinue;
		}
	}
}
