/*
 * Runs a one-time scripted tutorial and then shows hints for individual tricks. Update walks the
 * TutorialStep records in order, showing text or a gesture finger when each step's condition
 * holds, and persists a done flag after the last one. Once that flag is set, player-position
 * events call checkWaitingTutorials, which picks a waiting trick whose terrain pattern lies just
 * ahead and prompts its gesture. The next gesture event ends that prompt, and performing the trick
 * or its gesture records the trick id so it is not offered again. The two phases share
 * lastTutorialTime, promotingTrick and the finger's waitingGesture value.
 */
using UnityEngine;
using System.Collections.Generic;

using Beldera.JSONBase;
using Beldera.Persist;
using ValueAnimator;

using PridaVia;
using Beldera.Difficulty;
using Beldera.Challenges;
using Beldera.LevelControl;
using System;
using Facebook.Unity;
using Beldera.JSONBase.Serialization;



public class TutorialManager : MonoBehaviour
{
	public const string tutorialDoneKey = "tutorialDoneKey"; 
	public static TutorialManager instance;
    public int tutorialDoneScore = 1000;
	public string tutorialDoneAchievement;
	public CanvasGroup[] groupHideWhenTutorialise;
	public float hideDuration = 0.2f;

	public float initDelay = 0.5f;
	[SerializeField]
	public IntroSetup intro = new IntroSetup();
	public bool forceTutorialOnStart = true;
	float startTime;
	public int actual;
	GeneratorStrategy originalStrategy;
	public PrescriptedStrategy cubesInTutorial;

	public bool tutorialDone;
	public float minPauseBetweenTutorials = 2;
	public float minPauseBetweenSameTutotrial = 5;
	float lastTutorialTime;
	bool waitForAction = false;
	TutorialStep[] steps;
	

	Gesturator.CheckPosition checkPosition;

	GuiUpdatableText visualMessage;
	private MotionControl mc;
	private TrickManager _trickManager;
	public TrickManager trickManager {
		get { return _trickManager; } }


	
	public void Awake()
	{
		instance = this;

	}
	void Start()
	{
		anim = ValueAnimator.ValAnimator.GetById("gui");

		if (forceTutorialOnStart)
		{
			// Clearing the persisted flag here makes the scripted tutorial run on every start
			// while this option is on.
			Singleton<PersistData, DontDestroyOnLoad>.Instance.Set(tutorialDoneKey, 0);
		}
		tutorialDone = Singleton<PersistData, DontDestroyOnLoad>.Instance.Get<int>(tutorialDoneKey) == 1;
		if (tutorialDone)
		{
			// With zero steps, the setup block below is skipped.
			steps = new TutorialStep[0];
		}
		else
		{



			Dictionary<int, TutorialStep> allSteps = JSONBaseManager.getDatabase<TutorialStep>().data;
			steps = new TutorialStep[allSteps.Count];
			// Steps run in the order the database dictionary yields its values.
			allSteps.Values.CopyTo(steps, 0);
			// -2 is neither -1 nor a gesture index, so Update neither clears a pending action nor
			// waits on a gesture.
			Singleton<GuiTutorialFinger, DontDestroyOnLoad>.Instance.waitingGesture = -2;
		}
		checkPosition = new Gesturator.CheckPosition();
		visualMessage = GuiUpdatableText.getById("universal");
		mc = Singleton<Level, DestroyOnLoad>.Instance.Mc;
		startTime = Time.timeSinceLevelLoad;
		_trickManager = mc.GetComponent<TrickManager>();
		terrain = Singleton<Level, DestroyOnLoad>.Instance.terrain;
		// The original terrain strategy is saved so the completion branch in Update can restore
		// it; tricks stay disabled until then.
		if (actual < steps.Length && !tutorialDone)
		{
			_trickManager.enabled = false;
			originalStrategy = Singleton<Level, DestroyOnLoad>.Instance.terrain.strategy;
			intro.StartTutorial(this);
			Singleton<Level, DestroyOnLoad>.Instance.playerTr.GetComponent<Animator>().SetTrigger("tutorial");
		}


		Dictionary<int, TrickInfo> allInfos = JSONBaseManager.getDatabase<TrickInfo>().data;
		PridaVia.CLogger.LogFormat("#tutorial# tutorials count {0}", allInfos.Count);

		waitingTrickTutorials = new List<TrickInfo>();
		// The persisted array holds the ids of tricks whose hint has already been handled.
		tutorialisedTricks = new HashSet<int>(Singleton<PersistData, DontDestroyOnLoad>.Instance.Get<int[]>( "tutorialShowed" ));
		foreach (var infoKvP in allInfos)
		{
			// A trick is queued only if it is flagged for a tutorial, has positive userData and
			// has not been shown yet.
			if (infoKvP.Value.tutorial && infoKvP.Value.userData > 0 && ! tutorialisedTricks.Contains(infoKvP.Value.id))
			{
				waitingTrickTutorials.Add(infoKvP.Value);
			}
		}


		Singleton<LevelOperations, DestroyOnLoad>.Instance.subscribe<PlayerPosChanged>(checkWaitingTutorials);
		Singleton<LevelOperations, DestroyOnLoad>.Instance.subscribe<Newgesture>(checkPromoteEnd);
		Singleton<LevelOperations, DestroyOnLoad>.Instance.subscribe<TrickDone>(trickDone);

		matcher = new Beldera.Terrain.TerrainMatcher(mc.terrain, Singleton<Level, DestroyOnLoad>.Instance.terrain.GetComponent<CollisionResolver>(), mc);
	}

	private void trickDone(TrickDone trickDone)
	{
		// Doing a waiting trick on one's own counts as learning it, so its hint is retired.
		if (waitingTrickTutorials.Contains(trickDone.trick))
		{
			setAsTutorialised(trickDone.trick);
		}

	}

    List<TrickInfo> waitingTrickTutorials;
    HashSet<int> tutorialisedTricks;

	Beldera.Terrain.TerrainMatcher matcher;

	TerrainGenerator terrain;

	ValueAnimator.ValAnimator anim;

	bool promotingTrick;

	TrickInfo lastPromoted;

	/// <summary>
	/// Any new gesture ends an active prompt, but only the prompted gesture retires the trick. A
	/// wrong gesture leaves it waiting to be offered again. The time scale is reset and the hidden
	/// groups fade back to full opacity.
	/// </summary>
	void checkPromoteEnd()
	{
		if (promotingTrick)
		{
			visualMessage.hideTextWithVisual();
			if (Singleton<Level, DestroyOnLoad>.Instance.gesturator.gestureInt == lastPromoted.gesture)
			{
				setAsTutorialised(lastPromoted);
			}
			TimeScaler.resetToGameTime();
			
			for (int i = 0; i < groupHideWhenTutorialise.Length; i++)
			{
				anim.addAnimation(groupHideWhenTutorialise[i].transform, new ValueAnimator.GroupOpacity(1), hideDuration, null, 0, null, TimeType.RealTime);
			}
			promotingTrick = false;
		}
	}

	/// <summary>
	/// The whole set is rewritten to storage on each addition, so the stored array always mirrors
	/// tutorialisedTricks.
	/// </summary>
	private void setAsTutorialised(TrickInfo trick)
	{
		tutorialisedTricks.Add(trick.id);

		int[] towrite = new int[tutorialisedTricks.Count];
		tutorialisedTricks.CopyTo(towrite);
		Singleton<PersistData, DontDestroyOnLoad>.Instance.Set<int[]>("tutorialShowed", towrite );
		waitingTrickTutorials.Remove(trick);
	}

	private void printSuccess()
	{
		visualMessage.showText("Success!!!", MessagePriority.Wait, .5f);
	}

	/// <summary>
	/// Queues every trick matching the current challenge's preview name. It does nothing when there
	/// is no challenge or the name is empty.
	/// </summary>
	public void AddChallengeTrickToTutorial()
	{
		Challenge actualChallenge = ChallengeManager.GetActualChallenge();
		if (actualChallenge != null)
		{
			string previewName = actualChallenge.Type.GetTrickPreviewName();
			if (!string.IsNullOrEmpty(previewName) )
			{
				List<TrickInfo> toTutorialise = TrickInfo.GetByNameAll(previewName);
				waitingTrickTutorials.AddRange(toTutorialise);
			}
		
		}
	}

	public void checkWaitingTutorials()
	{
		// Hints are offered only after the scripted tutorial, at normal game speed and while
		// tricks are waiting.
		if (tutorialDone && Mathf.Approximately(Time.timeScale, Singleton<TimeScaler, DestroyOnLoad>.Instance.gameTime) && waitingTrickTutorials.Count > 0)
		{
			

			int dir = (int)mc.direction;
			// Looks six steps ahead in the facing direction, for example steps 10, 9 … 5 when
			// stepCorrected is 10 and dir is -1. Any falling object there cancels the check.
			for (int a = 0; a < 6; a++)
			{
				if (terrain.activeColumns.activeFallings[CollisionResolver.normalizeStep(mc.stepCorrected + a * dir)].Peek() != null)
				{
					return;
				}
			}

			if (mc.inWalkRun && ! Singleton<Level, DestroyOnLoad>.Instance.gesturator.gestEnabled)
			{
				// The general pause is waived while a prompt is already running, so an active
				// prompt keeps being confirmed.
				if ((lastTutorialTime + minPauseBetweenTutorials < Time.timeSinceLevelLoad) || promotingTrick)
				{
					if (mc.mp.GetInteger(mc.mp.gesture) == -1)
					{						
						for (int i = 0; i < waitingTrickTutorials.Count; i++)
						{
							tested = waitingTrickTutorials[i];
							if (tested.tutorialIfRunning == mc.isRunning)
							{
								// Offering the same trick again needs the longer
								// minPauseBetweenSameTutotrial gap.
								if (promotingTrick || tested != lastPromoted || (lastTutorialTime + minPauseBetweenSameTutotrial < Time.timeSinceLevelLoad))
								{
									// Tries offsets 0 to 2 ahead and stops at the first predicted
									// tile that is not ground. The trick's terrain pattern must
									// match at that offset and its gesture must be allowed.
									for (int j = 0; j < 3; j++)
									{
										if (mc.terrain.localPredictedTerrain[j] != (int)TerrainType.ground)
										{
											break;
										}
										
										if (matcher.testTerrain(mc.stepCorrected + j * dir, mc.floor, tested.terrain, dir, true, false) &&
										Gesturator.GesturatorRoot.userGesturator.IsGestureAllowed(tested.gesture))
										{
											ColumnQueue[] columns = ActiveColumns.getInstance().activeFallings;
											// The pattern's columns plus two more must be free of
											// fallings. With length 3, j = 1, dir = 1 and step 20,
											// that is columns 21 to 25.
											for (int c = 0; c < tested.terrain.Length+2; c++)
											{
												if (columns[CollisionResolver.normalizeStep(mc.stepCorrected + j * dir + c * dir)].Peek() != null)
												{
													return;
												}
											}
											// Text, finger and fade are shown only on the first
											// match. Later matches just keep promotingTrick set
											// without refreshing lastTutorialTime.
											if (!promotingTrick)
											{
												visualMessage.showText(tested.tutorialString, MessagePriority.Overwrite, 0);
												Singleton<GuiTutorialFinger, DontDestroyOnLoad>.Instance.showGesture(tested.gesture, 0, true);
												for (int z = 0; z < groupHideWhenTutorialise.Length; z++)
												{
													anim.addAnimation(groupHideWhenTutorialise[z].transform, new ValueAnimator.GroupOpacity(0), hideDuration, null, 0, null, TimeType.RealTime);
												}
											
												lastPromoted = tested;
												lastTutorialTime = Time.timeSinceLevelLoad;
											}
											
											
											promotingTrick = true;
											return;
										}
									}
								}
							}
						}
					}
				}
			}
			
		}
	}

	/// <summary>
	/// Holds the candidate trick from the latest loop iteration in checkWaitingTutorials.
	/// </summary>
	TrickInfo tested;

	public void Update()
	{
		if (tutorialDone)
		{
			return;
		}
		// -1 means the awaited gesture is no longer pending. The message is hidden and
		// minimalPause timing restarts from now.
		if (Singleton<GuiTutorialFinger, DontDestroyOnLoad>.Instance.waitingGesture == -1)
		{
			if (waitForAction)
			{
            
				lastTutorialTime = Time.timeSinceLevelLoad;

				waitForAction = false;
				visualMessage.hideTextWithVisual();
			}
		}
    
		if (intro.introActive){
			return;
		}
    
		// Steps do not advance while the finger waits for a gesture.
		if (Singleton<GuiTutorialFinger, DontDestroyOnLoad>.Instance.waitingGesture > -1){
			return;
		}
    
		// Each frame that gets here writes -2, or -1 once any step with allowGestures has run.
		Singleton<GuiTutorialFinger, DontDestroyOnLoad>.Instance.waitingGesture = waitingGestureBetweenCommands;
    
		if (Time.timeSinceLevelLoad < startTime + initDelay)
		{
			return;
		}
		// Completion waits until no gesture is pending. It then grants the achievement and score,
		// re-enables tricks and restores the saved terrain strategy.
		if (actual >= steps.Length)
		{
			if (!waitForAction)
			{
				tutorialDone = true;
				if ( !string.IsNullOrEmpty(tutorialDoneAchievement))
				{
					Singleton<LevelStats, DestroyOnLoad>.Instance.AddAchievement(tutorialDoneAchievement);
				}
				// set the flag -> Tutorial passed
				Singleton<PersistData, DontDestroyOnLoad>.Instance.Set(tutorialDoneKey, 1);
	            Singleton<LevelStats, DestroyOnLoad>.Instance.AddScore(tutorialDoneScore);

				_trickManager.enabled = true;

				Singleton<Level, DestroyOnLoad>.Instance.terrain.strategy = originalStrategy;
				//clear so no gestures are pending
				Singleton<GuiTutorialFinger, DontDestroyOnLoad>.Instance.waitingGesture = -1;
			}
			return;
		}

		checkPosition.height = mc.floor;
		checkPosition.step = mc.stepCorrected;

		if (steps[actual].condition.conditionResult(Singleton<Level, DestroyOnLoad>.Instance.gesturator, checkPosition))
		{
			// minimalPause counts from the last text shown or gesture completed.
			if (lastTutorialTime + steps[actual].minimalPause > Time.timeSinceLevelLoad) 
			{
				return;
			}

			if (steps[actual].allowGestures)
			{
				waitingGestureBetweenCommands = -1; //any gesture finishes
			}
			if (steps[actual].gesture != -1)
			{
				Singleton<GuiTutorialFinger, DontDestroyOnLoad>.Instance.showGesture(steps[actual].gesture, 0, true, 0, true);
				visualMessage.showText(steps[actual].text, MessagePriority.Wait, 0);
				waitForAction = true;
			}
			else
            {
				// A factor of 1 means no slowdown; any other value changes the time scale for
				// textDuration real seconds.
				if (!Mathf.Approximately(1, steps[actual].slowDownForOnlyText))
				{
					Singleton<TimeScaler, DestroyOnLoad>.Instance.setTime(steps[actual].slowDownForOnlyText, -1);
					var maxAlowedState = actual + 1;
					Invoker.InvokeDelayed(() => 
					{
						visualMessage.hideTextWithVisual();
						// The reset is skipped if the tutorial has moved on by more than one step
						// by then. For example, maxAlowedState is 5 when actual is 4, so it is
						// skipped if actual has reached 6.
						if (actual <= maxAlowedState)
						{
							TimeScaler.resetToGameTime();
						}
						else
						{
							CLogger.LogFormat("#tutorial# skiping reset to gametime");
						} 
					},steps[actual].textDuration, TimeType.RealTime);
				}	
				lastTutorialTime = Time.timeSinceLevelLoad;
				visualMessage.showText(steps[actual].text, MessagePriority.Wait, steps[actual].textDuration);
			}
			// Advances for both kinds of step; gesture steps still hold the next one back through
			// waitingGesture.
			actual++;
		}
	}


	/// <summary>
	/// Starts at -2 and becomes -1 for good once a step allows gestures.
	/// </summary>
	private int waitingGestureBetweenCommands = -2;
}



/// <summary>
/// One scripted step stored in the TutorialStep database. The constructor gives every step a
/// non-null condition.
/// </summary>
public class TutorialStep : Storable
{
	[SerializeField]
	public Gesturator.GestureCondition condition;

    public string text;
	public int gesture;
	public float minimalPause = 0;

	public bool allowGestures;

	public float slowDownForOnlyText = 1;

	public float textDuration = 1;

    public TutorialStep()
	{
		condition = new Gesturator.GestureCondition();
	}
    public override string ToString()
    {
        return text;
    }


}
