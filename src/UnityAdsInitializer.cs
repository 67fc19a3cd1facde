using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Sample script on how to initialize Ads.
/// </summary>
public class UnityAdsInitializer : MonoBehaviour
{
    // Unity Ads游戏ID(更多信息请查看：https://unity3d.com/cn/services/ads/games)
    [SerializeField]
    private bool testMode = false;
    [SerializeField]
    private string androidGameId = "YOUR_ANDROID_GAME_ID";
    [SerializeField]
    private string iosGameId = "YOUR_IOS_GAME_ID";

    void Start()
    {
        string gameId = null;

#if UNITY_EDITOR
        gameId = androidGameId;
#elif UNITY_ANDROID
        gameId = androidGameId;
#elif UNITY_IOS
        gameId = iosGameId;
#endif

        // Initialize the Ads listener and service:
        if (Advertisement.isSupported && !Advertisement.isInitialized)
        {
            Advertisement.Initialize(gameId, testMode);
        }
    }
}
