/*
 * Sets each configured achievement whose level is at or below the current level to 1, and does
 * this on Start when checkOnStart is set.
 */
using Beldera.Gameserver;
using UnityEngine;

public class LevelAchievements : MonoBehaviour {
	public LevelAchievementSetup[] achievements;
	public bool checkOnStart;

	public void Start(){
		if(checkOnStart)
			Check();
	}

	public void Check(){
		var current = Beldera.Tetrun.Info.GetLevel();
		foreach(var item in achievements) {
			// At level 5, setups for levels 3 and 5 are set and one for level 10 is not.
			if(item.level <= current){
				Beldera.Gameserver.GameserverManager.LocalUser.UpdateAchievement(item.key, 1f);
				Debug.LogFormat("setting achievement {0} to 1", item.key);
			}
		}
	}

	[System.Serializable]
	public class LevelAchievementSetup {
		public string key;
		public int level;
	}
}
