/*
 * Runs the end-of-run sequence: on each EndGame event it either opens ContinueController's popup
 * or ends the run. End does its work at most once, guarded by ended: it saves stats, decides
 * whether the double-coins ad is offered, copies the game background colour onto the overlay, and
 * schedules the menu, score counters and staged part animations on real-time delays. resurrect and
 * replay reverse the screen by hiding the menu, raising the Resurrect event and turning the
 * overlay off after half a second. Variant pairs a named GameObject with a flag for SetVariant.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Beldera;
using Beldera.UI;
using SVGImporter;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.Events;
using System.Collections.Generic;

[Serializable]
public class Variant
{
    public string name;
    public GameObject enable;
    /// <summary>
    /// Mirrors the last SetActive call on this Variant, not the GameObject's real state.
    /// </summary>
    bool active;

    public bool Active
    {
        get
        {
            return active;
        }
    }

    public void SetActive(bool value)
    {
        enable.SetActive(value);
        active = value;
    }
}

public class EndGameController : MonoBehaviour
{
    public Image background;
    /// <summary>
    /// Found in Start; End copies its current background colour onto the overlay.
    /// </summary>
    BackgroundAnimator2 referenceBackground;
    public float fadeSpeed = 1f;
    public Animator controlAnimator;
    public RectTransform endMenu;
    public CanvasGroup endMenuGroup;
    public Animator endMenuAnimator;
    public UnityEvent OnEndGameStart = new UnityEvent();
    public UnityEvent OnResurrect = new UnityEvent();
    public TextEffect score;
    public TextEffect time;
    public TextEffect level;
    public TextEffect total;
    public TextEffect totalMoney;
    public Button doubleCoins;
    public string doubleCoinsPlacement = "doublecoins";
    /// <summary>
    /// Cleared by the resurrect-ad callback and by a pending deferred ad; End further requires a
    /// ready ad and coins above zero.
    /// </summary>
    public bool canBeMoneyDoubled = true;
    [SerializeField]public Variant[] variants;
    public ValueAnimator.ValAnimationSet animationSetup;
    public string animationName;
    [SerializeField]public ShowPart[] animatedParts;
    public Beldera.UI.UIListViewer gameHighlights;
    public SVGAsset trickIcon;
    UIListItem gameScoreItem;
    public ContinueController continueController;
    Color c;

    /// <summary>
    /// Set in Awake, so the last instance to wake is the one ContinueController calls.
    /// </summary>
    public static EndGameController instance;
    private bool ended;
    bool resurrecting;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        referenceBackground = FindObjectOfType<BackgroundAnimator2>();
        // CheckContinue runs on each EndGame event raised through LevelOperations.
        Singleton<LevelOperations, DestroyOnLoad>.Instance.subscribe<EndGame>(CheckContinue);
        // The overlay stays hidden until End shows it.
        background.gameObject.SetActive(false);
    }

    public void ShowDoubleAd()
    {
		Debug.Log("trace--EndGameController--ShowDoubleAd");
        // The button is hidden at once so the ad cannot be requested twice.
        doubleCoins.gameObject.SetActive(false);

        Beldera.Advertisements.Advertisement.Show(doubleCoinsPlacement, new UnityEngine.Advertisements.ShowOptions
        {
            gamerSid = Beldera.Gameserver.GameserverManager.LocalUser.id,
            resultCallback = (result) =>
            {
                // Only a finished ad doubles the coins; a skipped or failed one gives nothing and
                // the button stays hidden.
                if (result == UnityEngine.Advertisements.ShowResult.Finished)
                {
                    DoubleAdEnd();
                }
            }
        });
    }

    public void DoubleAdEnd()
    {
        // The run's coins were already credited by SaveStats in End, so the doubled part is added.
        int credited = Singleton<LevelStats, DestroyOnLoad>.Instance.CountTotalMoney();
        Singleton<LevelStats, DestroyOnLoad>.Instance.moneyBonusMultiplier = 2f;
        Beldera.Money.MoneyManager.addCoins(Singleton<LevelStats, DestroyOnLoad>.Instance.CountTotalMoney() - credited);
        this.doubleCoins.gameObject.SetActive(false);
        var eventParams = new Dictionary<string, object> { { "placement", this.doubleCoinsPlacement } };
        Beldera.Gameserver.API.CustomEvent("advertisement_finished", eventParams);
        // Shows the doubled total without the count-up effect used elsewhere.
        this.totalMoney.setText(Singleton<LevelStats, DestroyOnLoad>.Instance.CountTotalMoney().ToString());
    }

    void CheckContinue(EndGame e)
    {
        // Variant objects are hidden directly, bypassing Variant.SetActive, so their Active flags
        // keep their earlier values.
        for (int i = 0; i < variants.Length; i++)
        {
            variants[i].enable.SetActive(false);
        }
        // The popup opens when any continue path exists; otherwise a pending deferred ad is
        // played, and only without one does the run end here.
        if (continueController.CanBeRessurected())
        {
            Popup.PopupWindow.instance.ShowPopup(continueController.gameObject, string.Empty, false, null, false, false, 0, false);
        }
        else
        {
            if (!continueController.ShowAdIfWaiting())
            {
                End();
            }
            else
            {
                // The deferred ad's callback settles the run instead, and no double-coins offer is
                // made.
                canBeMoneyDoubled = false;
            }
        }
    }

    /// <summary>
    /// Index into animatedParts for the RunAnimation chain; End resets it to 0.
    /// </summary>
    int next;

    bool reportBug;

    string reportText = string.Empty;

    public void End()
    {
        // The guard matters because the countdown, OnDisable, the ad callbacks and CheckContinue
        // can all call End.
        if (ended)
            return;
		
		Debug.Log("trace--EndGameController--End");
		// Calls the current Android activity's fullVideo method with 0 through the Java bridge
		// before the rest of End runs.
		var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		string ret_str = currentActivity.Call<string>("fullVideo", 0);
		
        // resurrect and replay do not clear this flag.
        ended = true;
        // Every condition must hold: not already cleared, an ad ready for doubleCoinsPlacement,
        // and coins above zero.
        canBeMoneyDoubled = canBeMoneyDoubled && UnityEngine.Advertisements.Advertisement.isInitialized
                && UnityEngine.Advertisements.Advertisement.isSupported
                && UnityEngine.Advertisements.Advertisement.IsReady(doubleCoinsPlacement)
                && Singleton<LevelStats, DestroyOnLoad>.Instance.CountTotalMoney() > 0;
        doubleCoins.gameObject.SetActive(canBeMoneyDoubled);
        this.background.gameObject.SetActive(true);
        this.enabled = true;
        // The overlay takes the game's current background colour so the two match when it appears.
        c = referenceBackground.actualBackground.color;
        background.color = c;
        // The menu appears after 0.5 s of real time, unaffected by timeScale.
        Invoker.InvokeDelayed(endDelayled, 0.5f, TimeType.RealTime);
        next = 0;
        RunAnimation();
        controlAnimator.SetTrigger("hide");
        OnEndGameStart.Invoke();
        // Counters reset to 0 now; endDelayled fills in the real values shortly after.
        score.setText(0.ToString(), 0);
        time.setText(0.ToString(), 0);
        level.setText(0.ToString(), 0);
        total.setText(Beldera.Tetrun.Info.GetTotalScore().ToString(), 0);
        totalMoney.setText(Singleton<LevelStats, DestroyOnLoad>.Instance.CountTotalMoney().ToString());
		
        Singleton<LevelStats, DestroyOnLoad>.Instance.SaveStats();

        // An existing trick-bonus row has its value text updated rather than a second row being
        // added.
        if (gameScoreItem == null)
        {
            gameScoreItem = gameHighlights.Add(new object[] { "Trick bonus", Singleton<LevelStats, DestroyOnLoad>.Instance.CountTrickMoney().ToString(), trickIcon });
        }
        else
        {
            gameScoreItem.texts[1].SetText(Singleton<LevelStats, DestroyOnLoad>.Instance.CountTrickMoney().ToString());
        }
    }

    public void SetVariant(string name)
    {
        bool noActive = false;
        for (int i = 0; i < variants.Length; i++)
        {
            if (variants[i].Active && !noActive)
            {
                variants[i].SetActive(false);
                variants[i].SetActive(true);
                break;
            }
            if (variants[i].name.Equals(name))
            {
                variants[i].SetActive(true);
                noActive = true;
            }
            else
            {
                variants[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// The Resurrect event is raised right away, while the overlay and menu are switched off 0.5 s
    /// later.
    /// </summary>
    public void resurrect()
    {
        resurrecting = true;
        if(endMenuAnimator != null)
        {
            endMenuAnimator.SetTrigger("hide");
        }
        controlAnimator.SetTrigger("show");
        Invoker.InvokeDelayed(resurrectDelayled, 0.5f, TimeType.RealTime);
        Singleton<LevelOperations, DestroyOnLoad>.Instance.call<Resurrect>(BelderaEvent<Resurrect>.Default);
        OnResurrect.Invoke();
    }

    /// <summary>
    /// Same as resurrect, except that OnResurrect is not fired and GlobalReplay's playback starts
    /// instead.
    /// </summary>
    public void replay()
    {
		Debug.Log("trace--EndGameController--replay");
        resurrecting = true;
        if (endMenuAnimator != null)
        {
            endMenuAnimator.SetTrigger("hide");
        }
        controlAnimator.SetTrigger("show");
        Invoker.InvokeDelayed(resurrectDelayled, 0.5f, TimeType.RealTime);
        Singleton<LevelOperations, DestroyOnLoad>.Instance.call<Resurrect>(BelderaEvent<Resurrect>.Default);
        Singleton<GlobalReplay, DontDestroyOnLoad>.Instance.Replay();
    }

    /// <summary>
    /// Animates one part, then schedules itself after the next part's timeOffset; after the last
    /// part, next wraps to 0. With three parts: part 0 now, part 1 after its offset, part 2 after
    /// its own. Needs at least one entry in animatedParts.
    /// </summary>
    void RunAnimation()
    {
        animationSetup.Invoke(this.animationName, this.animatedParts[this.next].part, -1f);
        this.next++;
        if (this.next < this.animatedParts.Length)
        {
            Invoker.InvokeDelayed(RunAnimation, this.animatedParts[this.next].timeOffset, TimeType.RealTime);
        }
        else
        {
            this.next = 0;
        }
    }

    void resurrectDelayled()
    {
        background.gameObject.SetActive(false);
        endMenu.gameObject.SetActive(false);
    }

    /// <summary>
    /// Counters fill in 0.2, 0.4, 0.6 and 0.8 s after the menu appears, as score, time, level, then
    /// total, whatever the order of the calls below.
    /// </summary>
    void endDelayled()
    {
        this.endMenu.gameObject.SetActive(true);
        if (endMenuAnimator != null)
        {
            endMenuAnimator.SetTrigger("show");
        }
        Invoker.InvokeDelayed(setScore, 0.2f, TimeType.RealTime);
        Invoker.InvokeDelayed(setLevel, 0.6f, TimeType.RealTime);
        Invoker.InvokeDelayed(setTime, 0.4f, TimeType.RealTime);
        Invoker.InvokeDelayed(setTotal, 0.8f, TimeType.RealTime);
    }

    void setScore()
    {
        this.score.setText(string.Empty + Singleton<LevelStats, DestroyOnLoad>.Instance.score);
    }

    void setTime()
    {
        // Elapsed time is shown rounded to a whole number.
        this.time.setText(string.Empty + Mathf.RoundToInt(Singleton<LevelStats, DestroyOnLoad>.Instance.time));
    }

    void setLevel()
    {
        this.level.setText(string.Empty + Singleton<LevelStats, DestroyOnLoad>.Instance.maxfloor);
    }

    void setTotal()
    {
        this.total.setText(string.Empty + Singleton<LevelStats, DestroyOnLoad>.Instance.GetTotal());
    }


    // Update is called once per frame
    void Update()
    {
    }
}
