/*
 * Holds the configured bonuses, finds them by store id, and at the end of a game checks whether
 * any bonus can be upgraded with the player's money. Each Bonus ties a setup asset to its icon,
 * its handler and an optional in-game pickup.
 */
using System;
using Bonusator;
using PridaVia;
using Levels;
using Store;
using UnityEngine;

namespace Bonusator {
	public class BonusManager : Singleton<BonusManager, DestroyOnLoad>
	{
		[SerializeField]
		public Bonus[] bonuses;

		void Start()
		{
			// Runs the upgrade check each time the level operations publish EndGame.
			Singleton<LevelOperations, DestroyOnLoad>.Instance.subscribe<EndGame>(CheckForUpdatableBonus);
		}

		// Update is called once per frame
		void Update()
		{

		}

		/// <summary>
		/// On an unknown id it logs a warning and returns an empty Bonus whose setup is null, so
		/// getCount gives 0 for it.
		/// </summary>
		public Bonus getBonusById(int id)
		{
			foreach (Bonus bonus in bonuses) {
				if (bonus.bonus != null && bonus.bonus.storeId == id) {
					return bonus;
				}
			}


			Debug.LogWarning("BONUSATOR: Bonus with id " + id + " not found.");
			return new Bonus();
		}

		public bool isAvaiable(Bonus bonus)
		{
			return bonus.isAvaiable();
		}

		public void action(Bonus bonus)
		{
			bonus.action();
		}

		/// <summary>
		/// Stops at the first bonus that can still be upgraded and costs no more than the current
		/// money, adding the update hint and end-game variant once; each bonus checked before it is
		/// only logged.
		/// </summary>
		public void CheckForUpdatableBonus()
		{
			CLogger.Log("#guide# Check if bonus is updatable");
			for (int i = 0; i < bonuses.Length; i++) {
				if (bonuses[i].bonus != null && bonuses[i].bonus.Increasable() && bonuses[i].bonus.GetNextPrice() <= Beldera.Money.MoneyManager.GetMoneyAmount()) {
					CLogger.LogFormat("#guide# Add variant update bonus {0}.", bonuses[i].bonus.name);
					Singleton<LevelLoader, DontDestroyOnLoad>.Instance.AddMessage("menu", "BONUS_UPDATE", -1, "hint", 4);
					EndGameController.instance.SetVariant("BONUS_UPDATE");
					break;
				} else {
					if (bonuses[i].bonus != null) {
						CLogger.LogFormat("#guide# test bonus {0}: {1} {2} {3}", bonuses[i].name, bonuses[i].bonus != null,
						                  bonuses[i].bonus.Increasable(), bonuses[i].bonus.GetNextPrice() <= Beldera.Money.MoneyManager.GetMoneyAmount());
					}
				}

			}
		}
	}
	/// <summary>
	/// Reads its count from the store product through the setup, and running it passes this bonus
	/// to its handler.
	/// </summary>
	[Serializable]
	public class Bonus
	{
		public string name;
		public BonusSetup bonus;
		public Sprite icon;
		public BonusHandler handler;
		public AbstractBonusPoint inGameSpawnObject;

		public void action()
		{
			handler.action(this);
		}

		/// <summary>
		/// Subtracts straight from the product's stored count, the same count that setup limits and
		/// prices read.
		/// </summary>
		public void consume(int amount)
		{
			bonus.Product.storedCount -= amount;
		}

		public int getBuyIncrement()
		{
			return bonus.GetNextDeltaIncrement();
		}

		public string getUnit()
		{
			return "Deprecated";
		}

		public int getCount()
		{
			// An empty Bonus, returned for an id that is not configured, has none.
			return bonus == null ? 0 : bonus.Product.storedCount;
		}

		[Obsolete("Method1 is deprecated, always returns true. Use product store count or getCount() to determine avaiability")]
		public bool isAvaiable()
		{
			return true;
		}
	}
}
