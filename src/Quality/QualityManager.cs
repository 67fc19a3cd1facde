/*
 * Adapts a persisted quality level to the measured frame rate. Update accumulates frame time and
 * frame count, skipping frames slower than minFrameRate. Once the accumulated time passes
 * qualityCheckRate, ResolveQuality averages the rate, steps the level by at most one and resets
 * the counters. Assigning Quality saves it in PlayerPrefs and raises OnQualityChanged, which
 * QualityDependent components listen to.
 */
using Beldera;
using PridaVia;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Quality
{
    public class QualityManager : Singleton<QualityManager, DontDestroyOnLoad>
    {
        public delegate void QualityChanged(int level);

        public int defaultQuality = 3;
        public const string qualityKey = "quality";
        public float targetFrameRate = 55;
        public int maxQuality = 3;
        public float qualityCheckRate = 1f;
        public float minFrameRate = 15f;

        private float time;
        private float frameCounter;

        private float minTime;
        public float actualFramerate;

        public static event QualityChanged OnQualityChanged;

        /// <summary>
        /// -1 marks a level not yet loaded; the getter then reads PlayerPrefs and falls back to the
        /// singleton's defaultQuality.
        /// </summary>
        private static int quality = -1;

        [AdvancedInspector.Inspect]
        public static int Quality
        {
            get
            {
                if (quality == -1)
                {
                    quality = PlayerPrefs.GetInt(qualityKey, Instance.defaultQuality);
                }
                return quality;
            }
            set
            {
                // Equal values return early, so PlayerPrefs and listeners are untouched whenever
                // ResolveQuality keeps the level.
                if (value == quality)
                {
                    return;
                }
                quality = value;
                PlayerPrefs.SetInt(qualityKey, value);
                if (OnQualityChanged != null)
                {
                    OnQualityChanged(value);
                }
                CLogger.LogFormat("#quality changed to {0}", value);
            }
        }

        public void OnEnable()
        {
            minTime = 1f / minFrameRate;
        }

        public void Update()
        {
            // With minFrameRate 15, minTime is about 0.067 s, so any single frame longer than that
            // is left out of the average.
            if (Time.deltaTime > minTime)
            {
                return;
            }

            time += Time.deltaTime;
            frameCounter++;


            if (time > qualityCheckRate)
            {
                ResolveQuality();
            }

        }

        private void ResolveQuality()
        {
            actualFramerate = frameCounter / time;

            // Reading Quality loads the saved level first if it has not been read yet.
            int q = Quality;
            // A band of 4 fps either side of the target leaves the level alone: with target 55 it
            // drops below 51 and rises above 59, clamped to 0..maxQuality. For example, 50 frames
            // in 1.02 s is about 49 fps, one level down.
            if (actualFramerate < (targetFrameRate - 4))
            {
                if (q > 0)
                {
                    q--;
                }
            }
            else if (actualFramerate > (targetFrameRate + 4))
            {
                if (q < maxQuality)
                {
                    q++;
                }
            }
            Quality = q;
            frameCounter = 0;
            time = 0;
        }

    }
}
