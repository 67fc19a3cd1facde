/*
 * On start, a level-1 player is lifted to level 2 and topped up to minMoneyOnStart.
 */
using UnityEngine;
using System.Collections.Generic;
using Beldera.Gameserver;
using Beldera.Gameserver.Model;
using Beldera.Money;
using Beldera.Tetrun;

public class MenuConsitenceCheck : MonoBehaviour {

	public int minMoneyOnStart = 500;

	public void Start() {
		if (Info.GetLevel()==1) {
			{
				LocalUser user = GameserverManager.LocalUser;
				Dictionary<string,int> param = new Dictionary<string, int> ();
				// Level 2's limit is 2000, so 2001 gives 2001/2000 = 1, sqrt 1, level 2.
				param.Add ("TOTAL_SCORE", Info.GetLevelScoreLimit (2)+1);
				user.UpdateStatistics (param);
			}
			if (MoneyManager.GetMoneyAmount ()<minMoneyOnStart)
				MoneyManager.SetForceMoney(minMoneyOnStart);
		}
	}
}
