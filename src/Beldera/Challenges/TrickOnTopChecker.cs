/*
 * Counts the challenge trick only when it starts from the highest point of the predicted terrain.
 * Entering the trick's animator state records whether the player's step is at least as high as
 * every other entry. The next state change ends the trick and counts it if it started from the
 * top. It needs userData+1 such tricks.
 */
using Beldera.Challenges;
using Beldera.JSONBase;
using UnityEngine;

namespace Beldera.Challenges {
    public class TrickOnTopChecker : ChallengeChecker {
        private MotionControl mc;
        private TrickOnTopChallegne challenge;

        private UIChallengeVisualiser visualiser;
        private Challenge currentChallenge;
        private int count;
        public float targetCount;
        public string trickName;
        public int trickHash;

        private bool trickStarted;
        private bool trickStartedFromTop;

        private int lastHash;
        private int lastLastHash;

        public TrickOnTopChecker() : base() { }

        // Use this for initialization
        public void OnEnable() {
            LevelOperations.Instance.subscribe<PlayerStateChange>(CheckState);
            trickStarted = false;
        }

        public void OnDisable() {
            LevelOperations.Unsubscribe<PlayerStateChange>(CheckState);
        }


        public override void Check(Challenge chal) {
            currentChallenge = chal;
            this.challenge = chal.Type as TrickOnTopChallegne;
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
            // Matches the userData+1 shown by TrickOnTopChallegne.GetName.
            targetCount = chal.userData + 1;


            trickName = challenge.trickName;

            // Resolves the trick's animator state hash from TrickInfo.stateName, using the first
            // name match.
            Database<TrickInfo> stateDatabase = JSONBaseManager.getDatabase<TrickInfo>();
            foreach (var state in stateDatabase.data) {
                if (state.Value.name.Equals(trickName)) {
                    trickHash = Animator.StringToHash(state.Value.stateName);
                    break;
                }
            }
        }

        private void CheckState(PlayerStateChange state) {
            if (!enabled) { return; }
            // The state change after the trick's state ends the trick; it counts only if the trick
            // started from the top.
            if (trickStarted) {
                trickStarted = false;
                if (trickStartedFromTop) {
                    count++;
                }
                return;
            } else if (state.hash == trickHash) {
                // The terrain is indexed by the corrected step. Ties count as the top: heights
                // [1,3,3] at index 1 have nothing higher.
                var terrain = mc.terrain.predictedTerrain;
                var h = terrain[mc.stepCorrected];
                trickStartedFromTop = true;
                for (int i = 0; i < terrain.Length; i++) {
                    if (terrain[i] > h) {
                        trickStartedFromTop = false;
                        break;
                    }
                }
                trickStarted = true;
            }
            lastLastHash = lastHash;
            lastHash = state.hash;
        }



        // Update is called once per frame
        public void Update() {
            if (challenge == null) {
                enabled = false;
                return;
            }
            // targetCount is a float, so the division gives a fraction such as 1 of 2 = 0.5.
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
