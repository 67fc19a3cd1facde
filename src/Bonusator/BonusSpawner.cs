/*
 * Spawns bonus pickups on the circular level. Awake preloads one inactive pickup per bonus that
 * has a spawn object; Update, once the tutorial is done and the interval has passed, finds a free
 * terrain step and activates a random pickup that allows spawning. AddBonusPosition and
 * RemoveBonusPosition record active pickups and rebuild the list of steps too close to them, which
 * getSpawnPosition avoids. PickRandomBonus sets the lastSpawned index that getActualSpawnedHeight
 * reads, and handlers call IsSpawned to avoid duplicates.
 */
using System;
using System.Collections.Generic;
using AdvancedInspector;
using Bonusator;
using Beldera;
using PridaVia;
using Gesturator;
using Levels;
using UnityEngine;

namespace Bonusator {
	public class BonusSpawner : Singleton<BonusSpawner, DestroyOnLoad>
	{

		public float timeToNextSpawn;
		public float lastSpawn;
		private BonusManager manager;
		public bool spawned;

		public int spawnedLimit = 2;
		public int minDistance = 5;

		/// <summary>
		/// Steps of pickups currently on the field; its count is measured against spawnedLimit.
		/// </summary>
		[Inspect]
		private readonly List<int> activePositions = new List<int>();

		/// <summary>
		/// Each active step plus minDistance steps either side; may hold duplicates.
		/// </summary>
		[Inspect]
		private readonly List<int> prohibitedPositions = new List<int>();

		[Inspect]
		private readonly List<AbstractBonusPoint> activeBonuses = new List<AbstractBonusPoint>();

		/// <summary>
		/// Added in the same order as preloaded, though preloaded is later shuffled, so only their
		/// counts stay matched.
		/// </summary>
		private List<Bonus> spawnable;
		private List<AbstractBonusPoint> preloaded;

		private int lastSpawned;

		[NonSerialized]
		public AbstractBonusPoint lastSpawnedBonus;
		private TutorialManager tutorial;

		public void AddBonusPosition(int position, AbstractBonusPoint bonus)
		{
			activeBonuses.Add(bonus);
			activePositions.Add(position);
			RecalculateProhibitedPosiitons();
		}

		public void RemoveBonusPosition(int position, AbstractBonusPoint bonus)
		{
			activeBonuses.Remove(bonus);
			activePositions.Remove(position);
			RecalculateProhibitedPosiitons();
		}

		/// <summary>
		/// With minDistance 5 a pickup at step 0 blocks 0, 1 to 5 and the wrapped steps for -1 to
		/// -5.
		/// </summary>
		private void RecalculateProhibitedPosiitons()
		{
			prohibitedPositions.Clear();
			for (int i = 0; i < activePositions.Count; i++) {
				int position = activePositions[i];
				prohibitedPositions.Add(position);
				for (int j = 1; j <= minDistance; j++) {
					prohibitedPositions.Add(CollisionResolver.normalizeStep(position + j));
					prohibitedPositions.Add(CollisionResolver.normalizeStep(position - j));
				}
			}
		}

		/// <summary>
		/// Reads the pickup chosen by the most recent PickRandomBonus.
		/// </summary>
		public int getActualSpawnedHeight()
		{
			return Mathf.FloorToInt(preloaded[lastSpawned].transform.position.y);
		}

		public void Awake()
		{
			manager = Singleton<BonusManager, DestroyOnLoad>.Instance;
			tutorial = Singleton<Level, DestroyOnLoad>.Instance.GetComponent<TutorialManager>();
			spawnable = new List<Bonus>();
			preloaded = new List<AbstractBonusPoint>();

			for (int i = 0; i < manager.bonuses.Length; i++) {
				if (manager.bonuses[i].inGameSpawnObject != null) {
					spawnable.Add(manager.bonuses[i]);
					AbstractBonusPoint point = Instantiate(manager.bonuses[i].inGameSpawnObject);
					point.gameObject.SetActive(false);
					point.info = manager.bonuses[i];
					preloaded.Add(point);
				}
			}
		}

		//najde rovinu v blizkosti MainCube, ktera je uz vygenerovana a kde mozno neni bonus
		public RoundVector getSpawnPosition()
		{
			// Starts half a circle away from MainCube's current step.
			int basePosition = Singleton<Level, DestroyOnLoad>.Instance.Mc.stepCorrected + Singleton<Level, DestroyOnLoad>.Instance.circleSteps / 2;
			int result = CollisionResolver.normalizeStep(basePosition);

			int position = 0;

			// Probes offsets from the start until a free step turns up; after 30 tries it gives up
			// with a y of -1, which Update treats as no place.
			while (prohibitedPositions.Contains(result)) {
				result = CollisionResolver.normalizeStep(basePosition + position);
				position++;
				if (position == 30) { return new RoundVector(0, -1); }
			}

			//hleda nejvyssi misto zpredu (pokud je dostatecne neprobadane)
			int maxHeight = 0;
			// Scans the middle half of the circle in the cube's direction and keeps the free step
			// with the highest predicted terrain, replacing the probed step when one is found.
			for (int n = Singleton<Level, DestroyOnLoad>.Instance.circleSteps / 4; n < Singleton<Level, DestroyOnLoad>.Instance.circleSteps / 4 * 3; n++) {
				int i = CollisionResolver.normalizeStep(Singleton<Level, DestroyOnLoad>.Instance.Mc.stepCorrected + n * (int) Singleton<Level, DestroyOnLoad>.Instance.Mc.direction);
				if (Singleton<Level, DestroyOnLoad>.Instance.Mc.terrain.localPredictedTerrain[n] > maxHeight &&
				    !prohibitedPositions.Contains(i)) {
					maxHeight = Singleton<Level, DestroyOnLoad>.Instance.Mc.terrain.localPredictedTerrain[n];
					result = i;
				}
			}
			// Rejects steps whose standing terrain is below maxHeight - 1.
			if (Singleton<Level, DestroyOnLoad>.Instance.terrain.stayTerrain[result] < Singleton<Level, DestroyOnLoad>.Instance.terrain.maxHeight - 1) {
				return new RoundVector(0, -1);
			}
			// Places the pickup half a unit above the terrain at that step.
			float rad = Singleton<Level, DestroyOnLoad>.Instance.terrain.stayTerrain[result] + 0.5f;
			return new RoundVector(result, rad);
		}

		public bool IsSpawned<T>() where T : BonusHandler
		{
			for (int i = 0; i < activeBonuses.Count; i++) {
				if (activeBonuses[i].info.handler is T) {
					return true;
				}
			}
			return false;
		}

		public void Update()
		{
			//pokud uz je cas na dalsi a spawn je povolen (nova hra)
			if (lastSpawn + timeToNextSpawn < Time.timeSinceLevelLoad && tutorial.tutorialDone) {

				if (activePositions.Count < spawnedLimit) {
					lastSpawn = Time.timeSinceLevelLoad;
					if (spawnable.Count > 0) {
						RoundVector spawn = getSpawnPosition();
						Vector3 position = spawn.GetVector();
						//neni kam bonus spawnnout - zkousi to znovu za pul sekundy
						if (position.y < 0) {
							// Moves lastSpawn so the next attempt comes 0.5 seconds later instead
							// of after a full interval.
							lastSpawn = Time.timeSinceLevelLoad - timeToNextSpawn + 0.5f;
							return;
						}
						AbstractBonusPoint bonus = PickRandomBonus();

						if (bonus != null) {
							lastSpawnedBonus = bonus;
							bonus.transform.position = position;
							bonus.Spawn(spawn);
							bonus.gameObject.SetActive(true);
							spawned = true;
						}

					}
				}
			}
		}

		/// <summary>
		/// Fisher–Yates shuffle: each slot swaps with a random slot at or after it.
		/// </summary>
		private void ShuffleBonuses()
		{
			for (int i = 0; i < preloaded.Count; i++) {
				AbstractBonusPoint temp = preloaded[i];
				int randomIndex = UnityEngine.Random.Range(i, preloaded.Count);
				preloaded[i] = preloaded[randomIndex];
				preloaded[randomIndex] = temp;
			}
		}

		public AbstractBonusPoint PickRandomBonus()
		{
			ShuffleBonuses();
			// The integer Range excludes its upper bound, so the start is 0 to count - 1.
			lastSpawned = Mathf.RoundToInt(UnityEngine.Random.Range(0, spawnable.Count));

			int start = lastSpawned;
			// Walks the list circularly from the random start and returns null after one full loop
			// with no pickup allowed to spawn.
			while (true) {
				AbstractBonusPoint bonus = preloaded[lastSpawned];
				if (bonus.CanBeSpawned()) {
					return bonus;
				}
				lastSpawned = (lastSpawned + 1) % spawnable.Count;
				if (lastSpawned == start) {
					CLogger.LogWarningFormat("#bonus# now bonus that can be spwaned!");
					return null;
				}
			}
		}

	}

}
