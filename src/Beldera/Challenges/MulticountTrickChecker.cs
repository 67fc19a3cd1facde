/*
 * Completes a multicount challenge when a ScoreAdded name matches "Nx <trick>" for the challenge's
 * count or any higher count. trickName caches the expected name built when the checker is armed.
 */
using Beldera.Challenges;
using UnityEngine;


namespace Beldera.Challenges {
    public class MulticountTrickChecker : ChallengeChecker {
        private MotionControl mc;
        private MulticountTrickChallegne challenge;

        private UIChallengeVisualiser visualiser;
        private Challenge currentChallenge;
        public string trickName;

        public MulticountTrickChecker() : base() { }

        // Use this for initialization
        public void OnEnable() {
            LevelOperations.Instance.subscribe<ScoreAdded>(AddTrick);
        }
        public void OnDisable() {
            LevelOperations.Unsubscribe<ScoreAdded>(AddTrick);
        }


        public override void Check(Challenge chal) {
            currentChallenge = chal;
            this.challenge = chal.Type as MulticountTrickChallegne;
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

            enabled = true;

            // Built from GetCheckCount and GetSpecial, so it may trigger the trick pick or a
            // reroll.
            trickName = challenge.GetCheckName(-1);
        }

        private void AddTrick(ScoreAdded score) {
            if (!enabled) { return; }
            // Splits at 'x' and parses the leading part; "5x Flip" gives 5. Names without a
            // numeric leading part are ignored.
            string[] nameSplit = score.name.Split('x');
            int count = 0;
            if (int.TryParse(nameSplit[0], out count)) {
                // With a check count of 4, "3x Flip" is compared with "4x Flip" and fails, while
                // "6x Flip" is compared with GetCheckName(6) and passes.
                string checkedName = count <= challenge.GetCheckCount() ? trickName : challenge.GetCheckName(count);
                if (score.name.Equals(checkedName)) {
                    ChallengeManager.instance.ConfirmChallenge(currentChallenge);
                    currentChallenge = null;
                    challenge = null;
                    enabled = false;
                }
            }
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
