/*
 * Completes when the player's realSpeed stays below realSpeedLimit for timeToStay seconds in a
 * row. It is checked each frame while the checker is armed.
 */
using Beldera.Challenges;
using UnityEngine;

namespace Beldera.Challenges {
    public class StayChecker : ChallengeChecker {
        private MotionControl mc;
        private UIChallengeVisualiser visualiser;
        private StayChallegne challenge;
        private Challenge currentChallenge;
        public float realSpeedLimit = .5f;
        private int timeToStay;
        public float stayTime;

        public StayChecker() : base() { }

        public override void Check(Challenge chal) {
            currentChallenge = chal;
            this.challenge = chal.Type as StayChallegne;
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
            stayTime = 0;
            enabled = true;
            // For example, userData 1 gives 1*10+10 = 20 seconds.
            timeToStay = chal.userData * challenge.timeMultiplier + challenge.countStart;
        }

        // Update is called once per frame
        public void Update() {
            if (challenge == null) {
                enabled = false;
                return;
            }
            // Any frame at or above the limit restarts the timer, so the stay must be unbroken.
            if (mc.realSpeed < realSpeedLimit) {
                // Scaled time: with a time scale of 0, no stay time accumulates.
                stayTime += Time.deltaTime;
            } else {
                stayTime = 0;
            }
            visualiser.ChangeProgress(stayTime / timeToStay);
            if (stayTime >= timeToStay) {
                ChallengeManager.instance.ConfirmChallenge(currentChallenge);
                currentChallenge = null;
                challenge = null;
                enabled = false;
            }
        }
    }
}
