/*
 * Guide gate on whether a named trick is owned, looked up once on Awake or on the first Result. A
 * userData above zero counts as owned, and resultIfPurchased chooses which of the two states
 * passes.
 */
using UnityEngine;
using Beldera.JSONBase;

namespace Beldera.Guide
{
	public class TrickPurchased : GuideCondition
	{
		public string trickName;
		public bool resultIfPurchased;

		bool inited = false;
		Database<TrickInfo> db;
		TrickInfo trick;


		public void Awake()
		{
			Init();
		}

		void Init()
		{
			if (inited) return;
			inited = true;
			db = JSONBaseManager.getDatabase<TrickInfo>();
			trick = TrickInfo.GetByName(trickName);
		}

		public override bool Result()
		{
			Init();
			if (trick == null) return false;
			if (trick.userData > 0)
				return resultIfPurchased;
			return !resultIfPurchased;
		}
	}
}
