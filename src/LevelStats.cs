/*
 * Collects one level's results: score, elapsed time, highest floor, best combo, highlights and new
 * achievements. It tracks the game phase through LevelOperations events: EndGame pauses the clock,
 * Resurrect resumes it, PlayerPosChanged updates the floor, and DieStart marks dying. SaveStats
 * turns the results into coins, persisted values, server statistics and an analytics event, once
 * per instance.
 */
using UnityEngine;
using System.Collections.Generic;
using Beldera.Challenges;


using Beldera.Gameserver.Model;
using Beldera.Gameserver;
using Beldera.JSONBase;
using Beldera.Money;

using Beldera.Persist;
using Beldera;


public class Highlight
{
    public string description;
    public Sprite image;
    public SVGImporter.SVGAsset svgImage;
    public Color color;
}

/// <summary>
/// Raised by UpdateMaxFloor with a newly built instance that carries the new floor, not the shared
/// Default.
/// </summary>
public class MaxFloorIncreased : BelderaEvent<MaxFloorIncreased>
{
    public int floor;
}

public class LevelStats : UnityEngine.Singleton<LevelStats, UnityEngine.DestroyOnLoad>
{
    /// <summary>
    /// Incremented in every Start and read back for the game_end analytics event.
    /// </summary>
    public const string gameCountKey = "gameCount";
    public const string lastGameScoreKey = "lastGameScore";
    public int resurectedCounter;
    public int score;
    public int bonusMoney;


    public float moneyBonusMultiplier = 1;
    public float time;
    public int maxfloor;
    private bool timePaused;

    public GamePhases gamePhase;

    public readonly List<string> achieved = new List<string>();

    public readonly List<Highlight> highlights = new List<Highlight>();

    int _bestCombo;
    /// <summary>
    /// The setter keeps the maximum, so assigning 5 and then 3 leaves 5.
    /// </summary>
    public int BestCombo
    {
        get { return _bestCombo; }
        set
        {
            _bestCombo = Mathf.Max(value, _bestCombo);
        }
    }

    /// <summary>
    /// Set on the first SaveStats call so that later calls return early.
    /// </summary>
    bool statsSaved;

    void Start()
    {
        PersistData.Instance.Increment(gameCountKey, 1);

        LevelOperations.Instance.subscribe<EndGame>(PauseTime);
        LevelOperations.Instance.subscribe<Resurrect>(ResumeTime);
        LevelOperations.Instance.subscribe<PlayerPosChanged>(UpdateMaxFloor);
        LevelOperations.Instance.subscribe<DieStart>(DieStart);
    }

    void DieStart()
    {
        gamePhase = GamePhases.Dying;
    }

    void Update()
    {
        if (!timePaused)
        {
            // Time.deltaTime is scaled by Time.timeScale, so time counts scaled game time while
            // not paused.
            time += Time.deltaTime;
        }
    }

    public void AddHighlight(Highlight highlight)
    {
        highlights.Add(highlight);
    }

    public void AddHighlight(string description, SVGImporter.SVGAsset image)
    {
        highlights.Add(new Highlight { description = description, svgImage = image });
    }

    public void AddHighlight(string description, Sprite image)
    {
        highlights.Add(new Highlight { description = description, image = image });
    }

    public void AddAchievement(string key)
    {
        // Keys the server user already has are skipped, so achieved lists only keys new to that
        // user.
        if (GameserverManager.LocalUser.IsAchieved(key)) return;

        achieved.Add(key);
        GameserverManager.LocalUser.UpdateAchievement(key, 1);
    }

    public int GetTotal()
    {
        // Example: score 250, time 12.6 rounded to 13, and maxfloor 3 give 250 + 130 + 300 = 680.
        return score + Mathf.RoundToInt(time) * 10 + maxfloor * 100;
    }

    public void UpdateMaxFloor()
    {
        int prevMax = maxfloor;
        // Adds fakeFloorCount to the current floor. Example: maxfloor 4 with floor 3 and
        // fakeFloorCount 2 becomes 5 and raises MaxFloorIncreased with floor 5.
        maxfloor = Mathf.Max(maxfloor, Level.Instance.Mc.floor + Level.Instance.terrain.fakeFloorCount);
        if (prevMax != maxfloor)
        {
            UnityEngine.Singleton<LevelOperations, UnityEngine.DestroyOnLoad>.Instance.call(new MaxFloorIncreased { floor = maxfloor });
        }
    }

    public void AddScore(int points)
    {
        score += points;
        // Score is updated before the event, so ScoreUpdated handlers read the new value.
        LevelOperations.Instance.call(BelderaEvent<ScoreUpdated>.Default);
    }
    public void PauseTime()
    {
        timePaused = true;
        gamePhase = GamePhases.EndGame;
    }
    public void ResumeTime()
    {
        timePaused = false;
        gamePhase = GamePhases.Playing;
    }

    public void Reset()
    {
    }

    public int CountTrickMoney()
    {
        // Integer division truncates, so a score of 99 gives 9.
        return score / 10;
    }

    public int CountTotalMoney()
    {
        // The cast truncates: 25 trick money plus 5 bonus at multiplier 1.25 is 37.5, which
        // becomes 37.
        return (int)((CountTrickMoney() + bonusMoney) * moneyBonusMultiplier);
    }

    public void SaveStats()
    {
        if (statsSaved) return;

        statsSaved = true;

        LocalUser user = GameserverManager.LocalUser;
        int total = GetTotal();
        // Adds this game's total to the user's stored TOTAL_SCORE. TOTAL_PLAYTIME below does the
        // same with time truncated to whole seconds.
        int totalScore = user.GetStatistic("TOTAL_SCORE") + total;

        MoneyManager.addCoins(CountTotalMoney(), false);

        PersistData.Instance.Set(lastGameScoreKey, total);
        int completedChallenges = 0;
        Database<Challenge> database = JSONBaseManager.getDatabase<Challenge>();
        foreach (KeyValuePair<int, Challenge> keyValuePair in database.data)
        {
            // Sums the integer userData of every challenge in the database.
            completedChallenges += keyValuePair.Value.userData;
        }

        // Per-level keys use the upper-cased level name, so a level named abc reports ABC_SCORE
        // and ABC_MAXFLOOR.
        var currentGameStats = new Dictionary<string, int>()
        {
            { "TOTAL_SCORE", totalScore },
            { "TOTAL_PLAYTIME", user.GetStatistic("TOTAL_PLAYTIME") + (int)time },
            { "BEST_COMBO",  BestCombo},
            { "MAX_LEVEL_REACH", maxfloor },
            { "CHALLENGES", completedChallenges },
            { Level.Instance.levelName.ToUpper() + "_SCORE", total },
            { Level.Instance.levelName.ToUpper() + "_MAXFLOOR", maxfloor }
        };

        user.UpdateStatistics(currentGameStats);

        API.CustomEvent("game_end",
            new Dictionary<string, object>() {
            {"score", total},
            {"level_reach", maxfloor},
            {"scene_reach", SceneSet.Instance.actualScene.name},
            {"games_count", PersistData.Instance.Get<int>(gameCountKey) }
            }
        );
    }
}
