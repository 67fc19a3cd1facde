/*
 * Maps the local user's TOTAL_SCORE statistic to a player level, where each level n starts at
 * (n-1)² × POINTS_BASE points, and holds store product identifiers.
 */
using UnityEngine;
using Beldera.Gameserver;

namespace Beldera.Tetrun {
	public static class Info {
		public const int POINTS_BASE = 2000;

		public const string UNLOCK_ALL_GESTURES_ID = "com.tetrun.gestureall";
		public const string UNLOCK_PREMIUM = "com.tetrun.premium";

		private static int totalScore;
		private static int levelCache;

		public static int CalculateLevel(int totalScore) {
			// Integer division happens before the square root, e.g. 9000 → 4 → 2 → level 3.
			return Mathf.FloorToInt (Mathf.Sqrt ((float)(totalScore/POINTS_BASE)))+1;
		}

		public static int GetLevelScoreLimit(int level) {
			return (level-1)*(level-1)*POINTS_BASE;
		}

		public static int GetLevel() {
			totalScore = GameserverManager.LocalUser.GetStatistic ("TOTAL_SCORE");
			levelCache = CalculateLevel (totalScore);
			return levelCache;
		}

		public static int GetTotalScore() {
			return GameserverManager.LocalUser.GetStatistic ("TOTAL_SCORE");
		}
	}

}
