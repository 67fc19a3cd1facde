/*
 * Completes a "don't turn" challenge when the player travels userData+1 full circles of the
 * level's circleSteps positions in one direction. It listens to PlayerPosChanged. Each event with
 * an unchanged direction and the expected next step advances the step counter. A change of
 * direction restarts counting from the current position. Progress is steps taken divided by
 * circles times circleSteps.
 */
using Beldera.Challenges;
using UnityEngine;

namespace Beldera.Challenges {
    public class DontTurnChecker : ChallengeChecker {
        private MotionControl mc;
        private DontTurnChallenge challenge;
        private Challenge currentChallenge;

        private UIChallengeVisualiser visualiser;

        private MotionControl.Direction lastDirection;
        private int startPos;
        public int circlesCount;
        private int stepCounter;
        private int expectedNext;

        public DontTurnChecker() : base() { }

        // Use this for initialization
        public void OnEnable() {
            LevelOperations.Instance.subscribe<PlayerPosChanged>(CheckDirection);
        }
        public void OnDisable() {
            LevelOperations.Unsubscribe<PlayerPosChanged>(CheckDirection);
        }

        private void CheckDirection(PlayerPosChanged data) {
            if (!enabled) { return; }
            // Armed without motion control or a challenge, it switches itself off and drops its
            // subscription.
            if (mc == null || currentChallenge == null) {
                enabled = false;
                LevelOperations.Unsubscribe<PlayerPosChanged>(CheckDirection);
                return;
            }

            if (mc.direction == lastDirection) {
                // Positions other than the expected one, such as a repeated event at the same
                // step, are ignored without resetting the count.
                if (expectedNext == mc.stepCorrected) {
                    // The direction's integer value is added as a step offset and wrapped; with
                    // circleSteps 8, expectedNext 7 and +1 the next expected step is 0.
                    expectedNext = CaMath.mod(expectedNext + (int)mc.direction, Level.Instance.circleSteps);
                    // A circle counts on returning to startPos after enough steps. With
                    // circleSteps 8, the first return comes with stepCounter 7, and (7+1)/8 = 1 >
                    // 0.
                    if (mc.stepCorrected == (startPos) && (stepCounter + 1) / Level.Instance.circleSteps > circlesCount) {
                        circlesCount++;
                    }
                    stepCounter++;
                }
            } else {
                lastDirection = mc.direction;
                startPos = mc.stepCorrected;
                circlesCount = 0;
                stepCounter = 0;
                expectedNext = CaMath.mod(startPos + (int)mc.direction, Level.Instance.circleSteps);
            }

            // Example: userData 1 and circleSteps 8 need 16 steps, so 4 steps give 0.25.
            float progress = ((float)stepCounter / (float)((currentChallenge.userData + 1) * Level.Instance.circleSteps));
            visualiser.ChangeProgress(progress);

            if (circlesCount >= currentChallenge.userData + 1) {
                // Forces the done state on the badge before confirming.
                visualiser.ChangeProgress(1f);
                ChallengeManager.instance.ConfirmChallenge(currentChallenge);
                currentChallenge = null;
                challenge = null;
                enabled = false;
            }

        }

        /// <summary>
        /// Arms the checker: it restarts counting from the player's current position and direction.
        /// </summary>
        public override void Check(Challenge chal) {
            currentChallenge = chal;
            this.challenge = chal.Type as DontTurnChallenge;
            if (challenge == null) {
                enabled = false;
                // Called directly so the subscription is dropped at once.
                OnDisable();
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

            circlesCount = 0;
            stepCounter = 0;
            startPos = mc.stepCorrected;
            lastDirection = mc.direction;
            expectedNext = CaMath.mod(startPos + (int)mc.direction, Level.Instance.circleSteps);

            enabled = true;
        }

        // Update is called once per frame
        public void Update() {
            if (challenge == null) {
                enabled = false;
                return;
            }
        }
    }
}
