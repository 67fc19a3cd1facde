using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using UnityEngine.UI;
using PridaVia;
using UE;
using System.Collections.Generic;
using Beldera;
using Beldera.Gameserver;

namespace Beldera.Advertisements
{
    [RequireComponent(typeof(Button))]
    public class UnityAdsButton : MonoBehaviour
    {
        Button m_Button;
        public string placementId = "rewardedVideo";

        public UnityEvent onFinished = new UnityEvent();
        public UnityEvent onError = new UnityEvent();
        public UnityEvent onCanceled = new UnityEvent();


        void Start()
        {
            m_Button = GetComponent<Button>();
            if (m_Button)
            {
                m_Button.onClick.AddListener(ShowAd);
            }
        }

        public void OnEnable()
        {
            if (m_Button)
            {
                m_Button.interactable = Advertisement.IsReady(placementId);
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        void ShowAd()
        {
#if UNITY_ANDROID
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            currentActivity.Call<string>("showReward", 0);
            onFinished.Invoke();
#else

            var options = new ShowOptions();
            options.resultCallback = HandleShowResult;

            Advertisement.Show(placementId, options);
#endif
        }


        void HandleShowResult(ShowResult result)
        {
            if (result == ShowResult.Finished)
            {
                CLogger.Log("Video completed - Offer a reward to the player");
                // Reward the user for watching the ad to completion.
                API.CustomEvent("advertisement_finished", new Dictionary<string, object> {{"placement", placementId}});
                onFinished.Invoke();
            }
            else if (result == ShowResult.Skipped)
            {
                CLogger.LogWarning("Video was skipped - Do NOT reward the player");
                API.CustomEvent("advertisement_skipped", new Dictionary<string, object> { { "placement", placementId } });

                // Do not reward the user for skipping the ad.
                onCanceled.Invoke();
            }
            else if (result == ShowResult.Failed)
            {
                CLogger.LogError("Video failed to show");
                API.CustomEvent("advertisement_failed", new Dictionary<string, object> { { "placement", placementId } });

                onError.Invoke();
            }
        }
    }
}
