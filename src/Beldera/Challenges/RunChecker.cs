/*
 * Completes a run challenge once forward ground movement adds up to runLength. It is checked each
 * frame while the checker is armed.
 */
using Beldera.Challenges;
using UnityEngine;

namespace Beldera.Challenges {
    public class RunChecker : ChallengeChecker {
        private MotionControl mc;
        private RunChallegne challenge;
        private UIChallengeVisualiser visualiser;
        private Challenge currentChallenge;
        private int runLength;
        public float length;

        public RunChecker() : base() { }

        public override void Check(Challenge chal) {
            currentChallenge = chal;
            this.challenge = chal.Type as RunChallegne;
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
            length = 0;
            enabled = true;
            // For example, userData 2, lengthMultiplier 100 and countStart 100 give 300.
            runLength = chal.userData * challenge.lengthMultiplier + challenge.countStart;
        }

        // Update is called once per frame
        public void Update() {
            if (challenge == null) {
                enabled = false;
                return;
            }
            // Counts only frames within 0.02 of the ground with positive forward movement. Other
            // frames are skipped without lowering the total.
            if (mc.distanceToGround < 0.02f && mc.localMove.z > 0) {
                length += mc.localMove.z;
            }
            // Dividing the float length by runLength gives a fraction, e.g. 150 of 300 is 0.5.
            visualiser.ChangeProgress(length / runLength);
            if (length >= runLength) {
                ChallengeManager.instance.ConfirmChallenge(currentChallenge);
                currentChallenge = null;
                challenge = null;
                enabled = false;
            }
        }
    }
}
