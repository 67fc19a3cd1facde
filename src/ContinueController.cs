/*
 * Runs the continue offer shown when a run ends: a countdown plus three ways back in, paying
 * coins, watching a rewarded ad, or spending a stored purchased resurrection. Each path sets
 * waitState, hides the popup and calls EndGameController.instance.resurrect or End. The
 * "resurrectAdOnEnd" PlayerPrefs flag defers the ad: with adOnEnd set, pressing the ad button
 * resurrects at once and records the promise, and ShowAdIfWaiting plays the owed ad the next time
 * the game would end. The countdown runs on unscaled time and pauses while an ad plays.
 */
using UnityEngine;
using System.Collections.Generic;
using Beldera.UI;

public class ContinueController : MonoBehaviour
{
    public float time;

    public UnityEngine.UI.Image progress;
    public TMPro.TMP_Text text;
    public TMPro.TMP_Text resurrectionPriceText;
    public UnityEngine.UI.Button buttonAd;
    public UnityEngine.UI.Button buttonPrice;
    public UnityEngine.UI.Button buttonPurchased;
    public TMPro.TMP_Text purchasedAmount;
    public int[] prices = new int[] { 500, 1000, 1500, 2000 };
    /// <summary>
    /// The run total from LevelStats.GetTotal must reach this before CanBeRessurected allows any
    /// offer.
    /// </summary>
    public int minScoreToResurrect = 1000;
    public bool adOnEnd;

    /// <summary>
    /// Seconds left, counted down from time in Update; SetTime can replace it mid-offer.
    /// </summary>
    float timeToEnd;
    int timeToShow;
    /// <summary>
    /// Outcome of this offer: only WaitForAction lets the countdown or OnDisable end the game, so
    /// every resolving path sets it before hiding the popup.
    /// </summary>
    State waitState = State.WaitForAction;

    public string placementId = "resurrect";

    public const string resurrectCountKey = "resCount";

    enum State
    {
        WaitForAction,
        Resurected,
        Ended,
        ShowingAdd
    }

    public bool PauseCountdown { get; set; }

    /// <summary>
    /// Read from the active scene on every access, so the price follows the current level.
    /// </summary>
    public int ResurrectionPrice
    {
        get
        {
            return Singleton<SceneSet, DestroyOnLoad>.Instance.actualScene.resurrectPrice;
        }
    }

    /// <summary>
    /// Stored in persistent data under resurrectCountKey, so the count outlives the scene; the
    /// setter writes through PersistData.Set with the UserChange source.
    /// </summary>
    public int PurchasedRessurections
    {
        get
        {
            return Singleton<Beldera.Persist.PersistData, DontDestroyOnLoad>.Instance.Get<int>(resurrectCountKey);
        }

        set
        {
            Singleton<Beldera.Persist.PersistData, DontDestroyOnLoad>.Instance.Set<int>(resurrectCountKey, value, true, Beldera.Persist.Source.UserChange, true);
        }
    }

    UnityEngine.Advertisements.ShowOptions adOptions;

    /// <summary>
    /// Built once on first use and reused; its callback settles the offer after the ad closes.
    /// </summary>
    UnityEngine.Advertisements.ShowOptions AdOptions
    {
        get
        {
            if (adOptions == null)
            {
                adOptions = new UnityEngine.Advertisements.ShowOptions
                {
                    gamerSid = Beldera.Gameserver.GameserverManager.LocalUser.id,
                    resultCallback = (result) =>
                    {
                        // Any ad result removes the double-coins offer from the end screen that
                        // follows.
                        EndGameController.instance.canBeMoneyDoubled = false;
                        //results
                        if (result == UnityEngine.Advertisements.ShowResult.Finished)
                        {
                            string eventId = "advertisement_finished";
                            Dictionary<string, object> eventParam = new Dictionary<string, object>();
                            eventParam.Add("placement", placementId);
                            Beldera.Gameserver.API.CustomEvent(eventId, eventParam);
                        }

                        // The flag is cleared whatever the result, since this ad is the one that
                        // was owed.
                        PlayerPrefs.SetInt("resurrectAdOnEnd", 0);
                        // With adOnEnd the player was already resurrected in ShowAd, so even a
                        // finished ad here goes to AdCanceled and ends the game; without it,
                        // finished resurrects and skipped or failed ends.
                        if (result == UnityEngine.Advertisements.ShowResult.Finished && !adOnEnd)
                        {
                            AdFinished();
                        }
                        else
                        {
                            AdCanceled();
                        }
                    }
                };
            }
            return adOptions;
        }
    }
    public bool waitForAd;
    /// <summary>
    /// Set when a deferred ad is already owed, which keeps the ad button off for the rest of the
    /// offer.
    /// </summary>
    bool adUsed = false;


    public void Start()
    {
    }

    public void OnEnable()
    {
       
		Debug.Log("trace-------ContinueController");

        timeToEnd = time;
        // Each offer is a new copy that starts waiting; an earlier copy enabled again on its way out
        // keeps its outcome, so its OnDisable does not end the game.
        // An ad promised at game end counts as the ad for this run, so the ad button stays off.
        if (PlayerPrefs.GetInt("resurrectAdOnEnd") == 1)
        {
            adUsed = true;
            buttonAd.interactable = false;
        }
        SetButtons();
        // The countdown starts unpaused, since ShowAd or ShowAdIfWaiting may have left it paused.
        PauseCountdown = false;
    }

    private void SetButtons()
    {
        resurrectionPriceText.text = "^ " + ResurrectionPrice;
        // Paying with coins is allowed only once per level, tracked by resurectedCounter.
        buttonPrice.interactable = Beldera.Money.MoneyManager.GetMoneyAmount() >= ResurrectionPrice && Singleton<LevelStats, DestroyOnLoad>.Instance.resurectedCounter == 0;
        buttonAd.interactable = UnityEngine.Advertisements.Advertisement.isInitialized
                && UnityEngine.Advertisements.Advertisement.isSupported
                && UnityEngine.Advertisements.Advertisement.IsReady(placementId)
                && !adUsed;
        buttonPurchased.gameObject.SetActive(PurchasedRessurections > 0);
        purchasedAmount.text = PurchasedRessurections + "x";
    }

    public void SetTime(float time)
    {
        timeToEnd = time;
    }

    /// <summary>
    /// Closing the popup without a choice counts as declining: a pending deferred ad is played
    /// instead if there is one, otherwise the game ends.
    /// </summary>
    public void OnDisable()
    {
        if (waitState != State.WaitForAction)
            return;
        if (!ShowAdIfWaiting() && waitState != State.ShowingAdd)
        {
            EndGameController.instance.End();
        }
    }

    public void BuyResurection()
    {

        // If ForceBuy returns false the game ends rather than leaving the offer open.
        if (Beldera.Money.MoneyManager.ForceBuy(ResurrectionPrice))
        {
            waitState = State.Resurected;
            Singleton<LevelStats, DestroyOnLoad>.Instance.resurectedCounter++;
            EndGameController.instance.resurrect();
        }
        else
        {
            waitState = State.Ended;
            EndGameController.instance.End();
        }
        // The popup is hidden only after waitState is set, so an OnDisable it triggers returns
        // early.
        Popup.PopupWindow.instance.Hide();
    }

    public void UsePurchasedResurrection()
    {
        int pr = PurchasedRessurections;
        if (pr > 0)
        {
            waitState = State.Resurected;
            PurchasedRessurections--;
            SetButtons();
            EndGameController.instance.resurrect();
        }
        else
        {
            waitState = State.Ended;
            EndGameController.instance.End();
        }
        Popup.PopupWindow.instance.Hide();
    }

    public void ShowAd()
    {
        // Deferred mode: resurrect now and leave the flag set so the ad plays when the game next
        // ends.
        if (adOnEnd)
        {
            PlayerPrefs.SetInt("resurrectAdOnEnd", 1);
            AdFinished();
            return;
        }
        // The countdown freezes while the ad plays; the AdOptions callback resolves the offer.
        PauseCountdown = true;
        Beldera.Advertisements.Advertisement.Show(placementId, AdOptions);
        waitState = State.ShowingAdd;
    }

    /// <summary>
    /// Returns true when a deferred ad was owed and has now been started; the ad callback then
    /// settles the outcome.
    /// </summary>
    public  bool ShowAdIfWaiting()
    {
        if (PlayerPrefs.GetInt("resurrectAdOnEnd") == 1)
        {
            PauseCountdown = true;
            Beldera.Advertisements.Advertisement.Show(placementId, AdOptions);
            waitState = State.ShowingAdd;
            return true;
        }
        return false;
    }

    public void AddRessurections(int amount)
    {
        PurchasedRessurections += amount;
        SetButtons();
    }

    public void AdCanceled()
    {
        waitState = State.Ended;
        Popup.PopupWindow.instance.Hide();
        EndGameController.instance.End();
    }

    public void AdFinished()
    {
        waitState = State.Resurected;
        Popup.PopupWindow.instance.Hide();
        EndGameController.instance.resurrect();
    }

    public void Update()
    {
        if (!PauseCountdown)
            timeToEnd -= Time.unscaledDeltaTime;
        // CeilToInt shows 3 with 2.1 seconds left, so the display reaches 0 only once time is up;
        // with time 5 the fill there is 0.42.
        timeToShow = Mathf.CeilToInt(timeToEnd);
        text.text = timeToShow.ToString();
        progress.fillAmount = timeToEnd / time;

        // At zero, a pending deferred ad takes priority over ending the game.
        if (timeToShow <= 0 && waitState == State.WaitForAction && !ShowAdIfWaiting())
        {
            waitState = State.Ended;
            Popup.PopupWindow.instance.Hide();
            EndGameController.instance.End();
        }
        // The ad button polls readiness each frame until an ad has loaded, unless a deferred ad
        // already counts as used.
        if (!buttonAd.interactable && !adUsed)
        {
            buttonAd.interactable = AdCheck();
        }
    }
    public bool AdCheck()
    {
        return UnityEngine.Advertisements.Advertisement.isInitialized
                && UnityEngine.Advertisements.Advertisement.isSupported
                && UnityEngine.Advertisements.Advertisement.IsReady(placementId);
    }

    /// <summary>
    /// The offer opens only if the score reaches minScoreToResurrect and at least one path exists:
    /// an affordable first coin purchase, a ready ad with no deferred ad pending, or stored
    /// resurrections.
    /// </summary>
    public bool CanBeRessurected()
    {
        return minScoreToResurrect <= Singleton<LevelStats, DestroyOnLoad>.Instance.GetTotal() &&
            ((Beldera.Money.MoneyManager.GetMoneyAmount() >= ResurrectionPrice && Singleton<LevelStats, DestroyOnLoad>.Instance.resurectedCounter == 0)
            || (AdCheck() && PlayerPrefs.GetInt("resurrectAdOnEnd") == 0 )
            || PurchasedRessurections > 0);
    }

    /// <summary>
    /// Clears a pending deferred ad so ShowAdIfWaiting will not play it at the next game end.
    /// </summary>
    public static void DisableWaitingAd()
    {
        PlayerPrefs.SetInt("resurrectAdOnEnd", 0);
    }
}
