// Stand-in for Unity Ads (the legacy UnityEngine.Advertisements API): ready after Initialize, and every ad
// shown answers ShowResult.Finished through its callback, within the call.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>The phone supports ads.</summary>
        public static bool isSupported { get { return true; } }

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
        }

        public static bool IsReady() { return isInitialized; }

        public static bool IsReady(string placementId) { return isInitialized; }

        public static void Show() { Show(null, null); }

        public static void Show(string placementId) { Show(placementId, null); }

        public static void Show(ShowOptions showOptions) { Show(null, showOptions); }

        /// <summary>An ad that is ready plays to its end (Finished); before Initialize there is none to show (Failed).</summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("Unity Ads: showing " + (placementId ?? "the default placement") + (isInitialized ? string.Empty : " failed: not initialized"));
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(isInitialized ? ShowResult.Finished : ShowResult.Failed);
        }

        /// <summary>Back to the start of a run: not initialized.</summary>
        internal static void Reset()
        {
            isInitialized = false;
        }
    }
}
