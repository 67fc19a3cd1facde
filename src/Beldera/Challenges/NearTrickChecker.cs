/*
 * Completes when the named trick ends during a near miss and that near miss then finishes.
 * Entering the trick's animator state sets trickStarted. The next state change marks trickEnd if a
 * near miss is active. The following NearMissEnd counts it. The target is one, so progress is 0 or
 * 1.
 */
using Beldera.Challenges;
using Beldera.JSONBase;
using UnityEngine;

namespace Beldera.Challenges {
    public class NearTrickChecker : ChallengeChecker {
        private MotionControl mc;
        private NearTrickChallenge challenge;

        private UIChallengeVisualiser visualiser;
        private Challenge currentChallenge;
        private NearMiss nearMiss;
        private int count;
        public float targetCount;
        public string trickName;
        public int trickHash;

        private bool trickStarted;
        private bool trickEnd;
        private bool inNearMiss;

        private int lastHash;
        private int lastLastHash;

        public NearTrickChecker() : base() { }

        // Use this for initialization
        public void OnEnable() {
            LevelOperations.Instance.subscribe<PlayerStateChange>(CheckState);
            LevelOperations.Instance.subscribe<NearMissStart>(MissStart);
            LevelOperations.Instance.subscribe<NearMissEnd>(MissEnd);

            trickStarted = false;
        }

        void MissStart(NearMissStart e) {
            inNearMiss = true;
        }
        void MissEnd(NearMissEnd e) {
            // Counts only if the trick ended inside this near miss. Clearing trickEnd keeps one
            // trick from counting twice.
            if (trickEnd && inNearMiss) {
                count++;
                // Confirms here and again in Update. Once confirmed, challenge is null, so Update
                // only disables.
                if (count >= targetCount) {
                    ChallengeManager.instance.ConfirmChallenge(currentChallenge);
                    currentChallenge = null;
                    challenge = null;
                    enabled = false;
                    count = 0;
                }
                trickEnd = false;
            }
            inNearMiss = false;
        }

        public void OnDisable() {
            LevelOperations.Unsubscribe<PlayerStateChange>(CheckState);
            LevelOperations.Unsubscribe<NearMissStart>(MissStart);
            LevelOperations.Unsubscribe<NearMissEnd>(MissEnd);
        }


        public override void Check(Challenge chal) {
            currentChallenge = chal;
            this.challenge = chal.Type as NearTrickChallenge;
            if (mc == null) {
                mc = Level.Instance.Mc;
            }
            if (nearMiss == null) {
                // The scene search runs once; the result is cached.
                nearMiss = FindObjectOfType<NearMiss>();
            }
            if (challenge == null) {
                enabled = false;
                return;
            }
            visualiser = UIChallengeVisualiser.Instance;
            if (mc == null) {
                Debug.LogError("Missing motion control on player object.");
                return;
            }
            count = 0;

            enabled = true;

            // A single qualifying trick finishes the challenge.
            targetCount = 1;
            trickName = challenge.trickName;

            Database<TrickInfo> stateDatabase = JSONBaseManager.getDatabase<TrickInfo>();
            // Maps the trick name to its animator state hash via TrickInfo.stateName, using the
            // first match. With no match, trickHash keeps its previous value.
            foreach (var state in stateDatabase.data) {
                if (state.Value.name.Equals(trickName)) {
                    trickHash = Animator.StringToHash(state.Value.stateName);
                    break;
                }
            }
        }

        private void CheckState(PlayerStateChange state) {
            if (!enabled) { return; }
            // The state change right after the trick's state is taken as the trick's end.
            if (trickStarted) {
                trickStarted = false;
                if (nearMiss.IsMissing()) {
                    trickEnd = true;
                }
                return;
            } else if (state.hash == trickHash) {
                trickEnd = false;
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
            // Progress is either 0 or 1.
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
