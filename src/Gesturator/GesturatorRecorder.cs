using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Gesturator
{   
    public static class GesturatorRecorder {
        /// <summary> Stores all the records </summary>
        private static List<Record> recorder = new List<Record>();

        /// <summary>
        /// The start time of the recording
        /// </summary>
        private static float startTime;

        /// <summary>
        /// Init this instance.
        /// </summary>
        public static void start() {
            // Times are stored relative to this moment, matching how playback offsets them from
            // its own start.
            startTime = Time.timeSinceLevelLoad;
            recorder = new List<Record>();
        }

        /// <summary>
        /// Record the specified gesture.
        /// </summary>
        /// <param name="gesture">Gesture.</param>
        public static void record(int gesture) {
            // Gestures are recorded only while a replay object exists and is in the Recording
            // state.
            if (!GlobalReplay.Exists) return;
            if (GlobalReplay.Instance.state == GlobalReplay.State.Recording) {
                recorder.Add(new Record(Time.timeSinceLevelLoad - startTime, gesture));
            }
        }

        /// <summary>
        /// Gets the recorded data.
        /// </summary>
        /// <returns>The recorded data.</returns>
        public static Record[] get() {
            // Returns a copy, so later recording does not change an array already given to
            // playback.
            return recorder.ToArray();
        }
    }

    /// <summary>
    /// A gesture recording.
    /// </summary>
    [System.Serializable]
    public class Record {
        public int gesture;
        public float time;

        public Record() {
        } 

        public Record(float time, int gesture) {
            this.gesture = gesture;
            this.time = time;
        }
    }
} 
