/*
 * Shows other players' best floors as labels on the level's tower and rewards the player for
 * passing them. Init requests the level's leaderboard, stacks every entry except the local user's
 * and keeps the local user's score. Each MaxFloorIncreased event pops entries that come within
 * reach into pooled LeaderboardMark labels, up to the pool's count. A label reports back through
 * PlayerDefeated once it is passed, which frees its slot for a later event.
 */
using System.Collections.Generic;
using Beldera.Gameserver;
using Beldera.Gameserver.Model;
using Beldera.UI;
using PridaVia;
using PlayFab.ClientModels;
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;
using AdvancedInspector;
using ValueAnimator;

public class InGameLeaderboard : MonoBehaviour
{
    public float maxHeightToLoad;
    public LeaderboardMarkManager pool;
    public static InGameLeaderboard instance;
    public Transform followedPointRoot;
    public float fadeStart;
    public float fadeEnd;
    public UIListViewer gameHighlights;
    public SVGImporter.SVGAsset highlightIcon;
    public int moneyForOvercome = 50;
    
    /// <summary>
    /// Entries come off in reverse of the order the leaderboard result listed them, and only the
    /// top one is tested.
    /// </summary>
    private readonly Stack<PlayerLeaderboardEntry> entries = new Stack<PlayerLeaderboardEntry>();
    private GuiUpdatableText message;

    private int activeLabelCount;
    private string levelLeaderboardKey;
    private bool initialised = false;
    /// <summary>
    /// Holds the local user's StatValue from the leaderboard. It stays 0 if the user isn't listed,
    /// so any positive entry then counts as beaten.
    /// </summary>
    private int playerScore;
    
    public void PlayerDefeated(PlayerLeaderboardEntry entry)
    {
        // Only a player whose record was above the local user's earlier best earns the message,
        // bonus money, highlight and a notification sent to them.
        if (entry.StatValue > playerScore)
        {
            var overcomeText = string.Concat("{0} was overcame|", entry.DisplayName);
            message.showText(overcomeText, MessagePriority.Wait);
            LevelStats.Instance.bonusMoney += moneyForOvercome;
            
            gameHighlights.Add(overcomeText, moneyForOvercome.ToString(), highlightIcon);
            
            NotificationManager.Instance.SendNotification(entry.PlayFabId,
                string.Format(LanguageManager.Instance.Translated("{0} has beaten you. Run more on {1} tower..."), 
                    GameserverManager.LocalUser.name, Level.Instance.levelName), 
                string.Format(LanguageManager.Instance.Translated("Your friend's ahead of you on {0} tower!"), 
                    Level.Instance.levelName));
        }

        // Runs for every passed label, beaten or not, so FloorIncreased can fill the slot on the
        // next event.
        activeLabelCount--;
    }

    public void Start()
    {
        Init();
    }

    public void OnEnable()
    {
        
    }

    private void Init()
    {
        if (initialised) return;
        
        // Set before the connection check, so marks reading InGameLeaderboard.instance find this
        // component either way.
        instance = this;

        if (!GameserverManager.IsAuthenticated || Connection.Instance.status == Status.Disconnected)
        {
            gameObject.SetActive(false);
            
            return;
        }

        initialised = true;
        // For example, a level named "Alpha" gives the statistic key "ALPHA_MAXFLOOR".
        levelLeaderboardKey = Level.Instance.levelName.ToUpper() + "_MAXFLOOR";
        message = GuiUpdatableText.getById("universal");
        
        LevelOperations.Instance.subscribe<MaxFloorIncreased>(FloorIncreased);
        API.GetLeaderboard(levelLeaderboardKey, false, LeaderboardRecieved);
    }

    private void FloorIncreased(MaxFloorIncreased e)
    {
        while (activeLabelCount < pool.count)
        {
            if (entries.Count == 0) return;

            CLogger.LogFormat("#leaderboard# check for floor {0} (entries left: {1})", e.floor, entries.Count);
            
            // With blockHeight 1, maxHeightToLoad 5 and floor 10, an entry with StatValue 15 is
            // shown now and one with 16 waits.
            var entry = entries.Peek();
            // An entry becomes visible when its height (floors × blockHeight) is within
            // maxHeightToLoad above the current floor's height.
            if (entry != null && (entry.StatValue * Level.Instance.blockHeight) <= e.floor * Level.Instance.blockHeight + maxHeightToLoad)
            {
                entry = entries.Pop();
                CLogger.LogFormat("#leaderboard# Adding {0} to position {1}", entry.DisplayName, entry.StatValue);
                pool.get().ShowLabel(entry);
                activeLabelCount++;
            }
            else
            {
                if (entry != null) CLogger.LogFormat("#leaderboard# near stat {0} on position {1}", entry.DisplayName, entry.StatValue);
                // Deeper entries are not checked until a later floor event.
                return;
            }
        }
    }

    private void LeaderboardRecieved(GetLeaderboardResult result)
    {
        CLogger.LogFormat("#leaderboard# recieving leaderboard");
        foreach (var entry in result.Leaderboard)
        {
            if (!entry.PlayFabId.Equals(GameserverManager.LocalUser.id))
            {
                entries.Push(entry);
            }
            else
            {
                playerScore = entry.StatValue;
            }
        }
    }

    public void OnDestroy()
    {
        LevelOperations.Unsubscribe<MaxFloorIncreased>(FloorIncreased);
    }
}
