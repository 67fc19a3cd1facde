/*
 * Turns player animation states into scored tricks. Each PlayerStateChange hash is matched against
 * the TrickInfo table and the match is held as pending. It is scored when the jump ends, another
 * trick starts or its animation passes halfway. Each score is pushed onto the combo stack and
 * restarts the comboEnd timer, so a combo closes comboMaxTime seconds after its last trick. data
 * and tutorialShowed are static and shared by all instances.
 */
using System.Collections;
using System.Collections.Generic;
using Beldera.JSONBase;
using Beldera.Persist;
using UnityEngine;
using System.Linq;
using AdvancedInspector;
using PridaVia;

public class TrickManager : BonusReceiver {

	public const string tutorialShowedKey = "tutorialShowed";

	public bool inCombo;

	public class ComboItem {
		public string name;
		public int score;
		public GameObject visual;
		public int number; 

		public ComboItem(string name, int score, int number, GameObject visual = null) {
			this.name = name;
			this.score = score;
			this.visual = visual;
			this.number = number;
		}
	}

	[AdvancedInspector.Inspect]
	public float comboCount {
		get {
			return combo.Count;
		}
	}

	static TrickInfo[] data;

	/// Used to store the last combo count for statistics purpose after it is reset to 0.
	[HideInInspector]
	public int lastComboCount;

	public int multiTrickCount = 0;

	private static int[] tutorialShowed = new int[0];

    protected void Start() {
		jumpResolver = GetComponent<JumpResolver>();
		mc = GetComponent<MotionControl>();

		// Only the level's player object is visual and registers with GuiComboHandler.
		visual = Singleton<Level>.Instance.player == gameObject;
		if (visual) {
			Singleton<GuiComboHandler>.Instance.tm = this;
		}
		// Loads the table when it is missing or tutorialShowed is empty. A shorter persisted array
		// is grown to the highest id plus one and padded with 0, e.g. 3 stored flags and ids up to
		// 7 give 8 entries, then saved back.
		if (data == null || tutorialShowed.Length == 0) {
			var allData = JSONBaseManager.getDatabase<TrickInfo>().data;
			data = allData.Values.ToArray();
		
			tutorialShowed = Singleton<PersistData>.Instance.Get<int[]>(tutorialShowedKey);
			if (tutorialShowed.Length < data.Length) {
				int[] newArray = new int[allData.Keys.Max() + 1];

				for (int i = 0; i < newArray.Length; i++) {
					newArray[i] = i < tutorialShowed.Length ? tutorialShowed[i] : 0;
				}
				tutorialShowed = newArray;
				Singleton<PersistData>.Instance.Set<int[]>(tutorialShowedKey, tutorialShowed, true, Source.UserChange, true);
			}
		}

		Singleton<LevelOperations>.Instance.subscribe<PlayerStateChange>(checkTrickState, gameObject);
		Singleton<LevelOperations>.Instance.subscribe<TerrainChanged>(checkTerrainForTutorial, gameObject);
		Singleton<LevelOperations>.Instance.subscribe<TrickDone>(AddTrickStatistics);
    }

	[AdvancedInspector.Inspect]
	private TrickInfo trick;

	/// <summary>
	/// Checks the trick state.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void checkTrickState(PlayerStateChange eventData) {
		if (!enabled) {
			return;
		}
		int hash = eventData.hash;

		// This local is the newly matched trick; this.trick is the one pending from earlier
		// events.
		TrickInfo trick = null;
		for (int i = 0; i < data.Length; i++) {
			if (data[i].stateHash == hash) {
				if (inCombo) {
					CancelInvoke("comboEnd");
					Invoke("comboEnd", comboMaxTime);
				}
				trick = data[i];
				break;
			}
		}

		if (this.trick != null && this.trick.name != string.Empty) {
			// A multi-countable trick repeated back to back is counted, not scored. Three in a row
			// leave multiTrickCount at 2, so addScore later names it "3x" and triples its score.
			if (this.trick.multiCountable && trick != null && this.trick.name == trick.name) {
				multiTrickCount++;
				Debug.Log("setting multi trick to " + multiTrickCount);
				this.trick = null;
			} else if (jumpResolver.info.state == JumpResolver.state.end || trick != null) {
				addScore(this.trick.name, this.trick.score, this.trick.jumpScoreMultiplier);
				Singleton<LevelOperations>.Instance.call(new TrickDone(this.trick));
				multiTrickCount = 0;
				this.trick = null;
			}
		}

		if (jumpResolver.info.state == JumpResolver.state.end || trick != null) {
			this.trick = trick;
		}
	}

	void Update() {
		if (trick != null) {

			if (trick.stateHash == -1 || trick.stateHash == 0) {
				trick = null;
				return;
			}

            // landing after 50% of the animation.
            if (mc.animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.5f && !trick.multiCountable&& jumpResolver.info.state == JumpResolver.state.end) {
				if(trick.name != string.Empty) {
					CLogger.Log<TrickManager>("Update");
					addScore(trick.name, trick.score, trick.jumpScoreMultiplier);

                    Singleton<LevelOperations>.Instance.call(new TrickDone(trick));
                }
				trick = null;

			}



		}
	}

	public void AddTrickStatistics(TrickDone trick) {
		// A trick with similarTo set also counts toward that similar trick when it is found.
		if (trick.trick.similarTo == -1) {
			trick.trick.userData++;
		} else {
			trick.trick.userData++; 
			TrickInfo similar = TrickInfo.GetById (trick.trick.similarTo);
			if (similar != null) {
				similar.userData++;
			}
		}

	}

	public void checkTerrainForTutorial() {
	}
		
	public void addScore(string name, int bonus, int jumpMultiplier) {
		if (!enabled) {
			return;
		}
		Singleton<GuiComboHandler>.Instance.updateCount(combo.Count + 1, 1f, 2f);
		if (inCombo) {
			CancelInvoke("comboEnd");
		} else {
			inCombo = true;
		}
		// With bonus 50, multiTrickCount 2, a jump bonus of 3 and multiplier 2, the total is 3 ×
		// 50 + 3 × 10 × 2 = 210. ScoreAdded carries the base bonus, not this total.
		int totalBonus = (multiTrickCount + 1) * bonus + jumpResolver.pickJumpBonus() * 10 * jumpMultiplier;
		if (multiTrickCount != 0) {
			name = (multiTrickCount + 1) + "x " + name;
		}
		ComboItem item = new ComboItem(name, totalBonus, combo.Count + 1);
		Singleton<GuiComboHandler>.Instance.addScore(item);
		combo.Push(item);

		Invoke("comboEnd", comboMaxTime);
		Singleton<LevelOperations>.Instance.call(new ScoreAdded(name, bonus, jumpMultiplier));
	}

	public float comboMaxTime = 4;

	int walkRunHash = Animator.StringToHash("WalkRun");
	[HideInInspector]
	public Stack<ComboItem> combo = new Stack<ComboItem>();

	[HideInInspector]
	public Stack<ComboItem> lastCombo = new Stack<ComboItem>();

	private MotionControl mc;
	private JumpResolver jumpResolver;

	private bool visual;

	// End the combo and calculate the score for the combo.
	public void comboEnd() {
		// On the visual instance, closing is postponed while lastCombo holds items, by effectSpeed
		// for each item plus one.
		if (lastCombo.Count != 0 && visual) {
			Invoke("comboEnd", (lastCombo.Count + 1) * Singleton<GuiComboHandler>.Instance.effectSpeed);
		} else {
			inCombo = false;
			int score = 0;
			int vynasobovak = 1;
			// Copying a Stack twice keeps its order, since each copy reverses it. The loop below
			// then empties combo for the next run.
			lastCombo = new Stack<ComboItem>(new Stack<ComboItem>(combo));
			lastComboCount = lastCombo.Count;
			Singleton<LevelStats>.Instance.BestCombo = lastComboCount;
			while (combo.Count != 0) {
				var item = combo.Pop();
				score += item.score * vynasobovak;
				vynasobovak++;
			}
			if (visual)
				Singleton<GuiComboHandler>.Instance.comboEnd();
			else
				throw new System.NotImplementedException("TRICK MANAGER: Implementation of nonvisual combo for other player not finished.");
		}
	}


} // TrickManager
