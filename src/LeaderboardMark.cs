/*
 * A pooled label that marks one leaderboard entry's floor on the tower. ShowLabel binds an entry,
 * places a follow point at the entry's height under the leaderboard's root and checks at once
 * whether the player is already past it. Each MaxFloorIncreased event repeats that check. When the
 * player passes it, the label slides out, reports to InGameLeaderboard.PlayerDefeated and
 * deactivates.
 */
using Beldera.Gameserver;
using Beldera.Gameserver.Model;
using AdvancedInspector;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ValueAnimator;

[RequireComponent(typeof(GuiSceneObjectFollow))]
public class LeaderboardMark : MonoBehaviour
{
    public TMP_Text nameLabel;
    public Image image;

    public PlayerLeaderboardEntry entry;
    public CanvasGroup alpha;
    public Transform followedPoint;
    public GuiSceneObjectFollow follower;
    
    private InGameLeaderboard lb;
    private RectTransform rtr;

    /// <summary>
    /// Stops the same entry from being reported twice while its slide-out animation runs.
    /// </summary>
    private bool hitted = false;
    private bool initialised;
    
    public void Start()
    {
        Init();
    }

    private void Init()
    {
        if (initialised) return;
        
        LevelOperations.Instance.subscribe<MaxFloorIncreased>(PosChanged);
       
        follower = GetComponent<GuiSceneObjectFollow>();
        lb = InGameLeaderboard.instance;
        rtr = (RectTransform)transform;
        
        initialised = true;
    }

    private void PosChanged(MaxFloorIncreased data)
    {
        if (hitted) return;
        
        var playerPos = Level.Instance.Mc.floor + Level.Instance.terrain.fakeFloorCount;

        if (entry == null) return;

        // A diff below 0 means the player is past the entry: StatValue 12 with floor 10 and 3 fake
        // floors gives a diff of -1.
        var diff = entry.StatValue - playerPos;
        if (diff < 0)
        {
            hitted = true;
            // Slides the label right by moving both anchors from x 1 to x 2 over 0.3 s. The
            // callback restores the stretched 0-to-1 anchors so the label is ready for its next
            // use.
            ValAnimator.GetDefault().addAnimation(transform, new Anchors(new Vector2(1,0.5f), new Vector2(2f, 0.5f)), 0.3f, () =>
            {
                rtr.anchorMin = new Vector2(0f, 0.5f);
                rtr.anchorMax = new Vector2(1f, 0.5f);
                lb.PlayerDefeated(entry);
                hitted = false;
                entry = null;
                
                gameObject.SetActive(false);
            });
        }
    }

    public void Update()
    {
        // Fades the label out as its anchored y moves from the leaderboard's fadeStart to fadeEnd.
        alpha.alpha = 1f - Mathf.InverseLerp(lb.fadeStart, lb.fadeEnd, rtr.anchoredPosition.y);
    }

    [Inspect]
    public void test()
    {
        ShowLabel(entry);
    }

    public void ShowLabel(PlayerLeaderboardEntry entry)
    {
        // ShowLabel may run before Start, so it initialises first.
        Init();
        
        this.entry = entry;
        nameLabel.text = entry.DisplayName;

        if (followedPoint == null)
        {
            // Created once and kept, so a reused label moves the same point instead of making a
            // new one.
            followedPoint = new GameObject("leaderboard point").GetComponent<Transform>();
            followedPoint.SetParent(lb.followedPointRoot);
        }

        alpha.alpha = 0;
        
        follower.objectToFollow = followedPoint;
        
        followedPoint.localPosition = Vector3.up * entry.StatValue * Level.Instance.blockHeight;
        image.sprite = null;
        hitted = false;
        
        PlayerProfileExtension.LoadProfileImage(entry.Profile, image);
        // Passing a null event works because PosChanged ignores its argument.
        PosChanged(null);
        
        gameObject.SetActive(true);
    }

    public void OnDestroy()
    {
        LevelOperations.Unsubscribe<MaxFloorIncreased>(PosChanged);
    }
}
