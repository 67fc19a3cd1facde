/*
 * Wraps the Unity Ads static API so that each Show overload first increments a per-network daily
 * counter kept in PlayerPrefs, while the IsReady overloads pass straight through. AdNetworkStats
 * holds that counter. Its constructor resets the stored count to zero when the stored day differs
 * from today, then caches the count, and the DailyPlayed setter writes each change back. Two
 * static instances, "unity" and "admob", are built when the class is first used, and only the
 * unity one is incremented here.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using PridaVia;
using UE;
using System;
using Beldera.Gameserver;

namespace Beldera.Advertisements
{
    public static class Advertisement
    {
        public static bool IsReady()
        {
            return UnityEngine.Advertisements.Advertisement.IsReady();
        }


        public static bool IsReady(string placementId)
        {
            return UnityEngine.Advertisements.Advertisement.IsReady(placementId);
        }

        public class AdNetworkStats
        {
            string name;
            int count;
            public AdNetworkStats(string networkName)
            {
                name = networkName;
                // The day is stored as a file-time string. With nothing stored, the default "0"
                // parses to the file-time epoch, which is never today, so the first run also
                // resets the counter.
                long date = System.DateTime.Today.ToFileTime();
                DateTime dateStored = System.DateTime.FromFileTime(Int64.Parse(PlayerPrefs.GetString("beldera.ads." + name + ".counterdate", "0")));

                if (System.DateTime.Today != dateStored)
                {
                    PlayerPrefs.SetString("beldera.ads." + name + ".counterdate", date.ToString());
                    PlayerPrefs.SetInt("beldera.ads." + name + ".counter", 0);
                }

                count = PlayerPrefs.GetInt("beldera.ads." + name + ".counter", 0);
            }


            public int DailyPlayed
            {
                get
                {
                    return count;
                }
                set
                {
                    count = value;
                    // Every write persists at once, so DailyPlayed++ reads the cached count and
                    // stores count + 1.
                    PlayerPrefs.SetInt("beldera.ads." + name + ".counter", value);
                }
            }
        }

        public static readonly AdNetworkStats unityAdsStats = new AdNetworkStats("unity");
        public static readonly AdNetworkStats admobAdsStats = new AdNetworkStats("admob");

        public static void Show()
        {
            // The count is raised before the SDK call, whatever the outcome of the ad.
            unityAdsStats.DailyPlayed++;
            UnityEngine.Advertisements.Advertisement.Show();
        }

        public static void Show(ShowOptions showOptions)
        {
            unityAdsStats.DailyPlayed++;
            UnityEngine.Advertisements.Advertisement.Show(showOptions);
        }

        public static void Show(string placementId)
        {
            unityAdsStats.DailyPlayed++;
            UnityEngine.Advertisements.Advertisement.Show(placementId);
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            unityAdsStats.DailyPlayed++;
            UnityEngine.Advertisements.Advertisement.Show(placementId, showOptions);
        }
    }
}
