/*
 * Plain record of one queued scene message, filled in by LevelLoader.AddMessage.
 */
using System;

namespace Levels
{
	[Serializable]
	public class MessageForLevel
	{
		public string levelName;
		public string action;
		public int parameter;
		public int usedCount;
		public string group;
		public int priority;
	}

}
