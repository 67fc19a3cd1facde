using UnityEngine;
using UnityEngine.SceneManagement;

namespace Gesturator
{
    public class GesturatorPlayback : GesturatorRoot
    {
        /// <summary>
        /// Data to be played back
        /// </summary>
        private Record[] data;

        /// <summary>
        /// The actual gesture to be played back
        /// </summary>
        private int actual;

        /// <summary>
        /// The start time of the playback (in seconds)
        /// </summary>
        private float startTime;
        
        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="data">Data.</param>
        public void setData(Record[] data)
        {
            this.data = data;
            this.enabled = true;
            this.actual = 0;
            startTime = Time.timeSinceLevelLoad;
        }   

        /// <summary>
        /// The playback acts as its own root, so leaf lookups do not search the scene for another
        /// one.
        /// </summary>
        private void Start()
        {
            gesturator = this;
        }

        private void Update()
        {
            // Once the list is used up, or was empty, playback disables itself and resets the
            // index for the next setData.
            if (data == null || data.Length == 0 || actual == data.Length) {
                this.enabled = false;
                actual = 0;
                return;
            }
            // Times are relative to setData. Only one record is sent per frame, so records that
            // fall due together go out on successive frames.
            if (data[actual].time + startTime < Time.timeSinceLevelLoad) {
                sendGesture(data[actual].gesture);
                Debug.LogFormat("<b>G PLAYBACK:</b> gesture {0} sended.", data[actual].gesture);
                actual++;
            }
        }

        private void sendGesture(int gesture) {
            gestureInt = gesture;
            isnew = true;
            LevelOperations.Instance.call(new Newgesture(gestureInt));
        }
        
        /// <summary>
        /// Left empty on purpose: played-back gestures skip the root's handling of used and
        /// canceled gestures.
        /// </summary>
        public override void processUsed()
        {
           
        }

        public override void processCanceled()
        {      
        }                        
    }
} 
