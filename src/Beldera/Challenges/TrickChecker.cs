/*
 * Completes after the chosen trick has been done count times, counted from TrickDone events. A
 * repeat within minTime seconds of the last counted trick is ignored. Update reports progress and
 * confirms.
 */
using Beldera.Challenges;
using UnityEngine;

namespace Beldera.Challenges {
    public class TrickChecker : ChallengeChecker {
        private MotionControl mc;
        private TrickChallegne challenge;
        private UIChallengeVisualiser visualiser;
        private Challenge currentChallenge;
        private int count;
        public float targetCount;
        public string trickName;

        private float lastIncreased;
        public float minTime = .4f;

        public TrickChecker() : base() { }

        // Use this for initialization
        public void OnEnable() {
            LevelOperations.Instance.subscribe<TrickDone>(AddTrick);
        }
        public void OnDisable() {
            LevelOperations.Unsubscribe<TrickDone>(AddTrick);
        }


        public override void Check(Challenge chal) {
            currentChallenge = chal;
            this.challenge = chal.Type as TrickChallegne;
            if (challenge == null) {
                enabled = false;
                return;
            }
            if (mc == null) {
                mc = Level.Instance.Mc;
            }
            visualiser = UIChallengeVisualiser.Instance;
            if (mc == null) {
                Debug.LogError("Missing motion control on player object.");
                return;
            }
            count = 0;

            enabled = true;

            // The count is (int)(userData*countMultiplier)+countStart; GetSpecial may make the
            // pick or reroll the challenge.
            targetCount = challenge.GetCount();
            trickName = challenge.GetSpecial();
        }
        private void AddTrick(TrickDone trick) {
            if (!enabled) { return; }
            // With minTime 0.4, tricks at 10.0 and 10.3 count once, and one at 10.5 counts again.
            // lastIncreased is not reset by Check.
            if (lastIncreased + minTime < Time.timeSinceLevelLoad && trick.trick.name.Equals(trickName)) {
                count++;
                lastIncreased = Time.timeSinceLevelLoad;
            }
        }
        // Update is called once per frame
        public void Update() {
            if (challenge == null) {
                enabled = false;
                return;
            }
            visualiser.ChangeProgress((count * 1f) / targetCount);
            if (count >= targetCount) {
                ChallengeManager.instance.ConfirmChallenge(currentChallenge);
                currentChallenge = null;
                challenge = null;
                enabled = false;
                count = 0;
            }
        }
    }
}
