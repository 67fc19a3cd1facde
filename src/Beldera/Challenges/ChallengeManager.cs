using System;
using System.Collections.Generic;
using Beldera.JSONBase;
using Beldera.Persist;
using Beldera.UI;
using SVGImporter;
using UnityEngine;

namespace Beldera.Challenges {
    /// <summary>
    /// Keeps the player's current challenge, picked at random from the challenges that can be done,
    /// and the time of that pick; both are saved in PersistData. In a level it hands the challenge to
    /// every ChallengeChecker, which confirms it when done; the reward goes to the run's coins.
    /// </summary>
    public class ChallengeManager : MonoBehaviour {
        public const string actualChallengeKey = "challengeActual";
        public const string challengeTimeKey = "challengeTime";
        public const string customValueKey = "challengeCustomValue";
        public const string customTimeKey = "challengeCustomTime";

        public static ChallengeManager instance;

        public UIListViewer gameHighlights;
        public SVGAsset highlightIcon;

        private readonly List<ChallengeChecker> pausedCheckers = new List<ChallengeChecker>();

        private static PersistData Store {
            get { return Singleton<PersistData, DontDestroyOnLoad>.Instance; }
        }

        /// <summary>
        /// Id of the current challenge; -1 when none is picked.
        /// </summary>
        public static int ActualChallengeId {
            get { return Store.Get<int>(actualChallengeKey, -1); }
            private set { Store.Set<int>(actualChallengeKey, value); }
        }

        /// <summary>
        /// When the current challenge was picked, in ticks.
        /// </summary>
        public static long LastChallengeTime {
            get { return long.Parse(Store.Get<string>(challengeTimeKey, "0")); }
            private set { Store.Set<string>(challengeTimeKey, value.ToString()); }
        }

        /// <summary>
        /// The pick time for which ChallengeCustomValue was chosen.
        /// </summary>
        public static long ChallengeCustomTime {
            get { return long.Parse(Store.Get<string>(customTimeKey, "0")); }
            set { Store.Set<string>(customTimeKey, value.ToString()); }
        }

        /// <summary>
        /// The trick chosen for the current challenge, if its type picks one.
        /// </summary>
        public static string ChallengeCustomValue {
            get { return Store.Get<string>(customValueKey, string.Empty); }
            set { Store.Set<string>(customValueKey, value ?? string.Empty); }
        }

        public static Challenge GetActualChallenge() {
            Challenge challenge;
            JSONBaseManager.getDatabase<Challenge>().data.TryGetValue(ActualChallengeId, out challenge);
            return challenge;
        }

        /// <summary>
        /// Picks another challenge that can be done, or keeps the current one when no other can;
        /// with none at all, no challenge is current.
        /// </summary>
        public static void RandomPickChallenge() {
            List<Challenge> candidates = new List<Challenge>();
            Challenge current = null;
            foreach (Challenge challenge in JSONBaseManager.getDatabase<Challenge>().data.Values) {
                if (challenge.Type == null || !challenge.Type.CanBeDone()) {
                    continue;
                }
                if (challenge.id == ActualChallengeId) {
                    current = challenge;
                } else {
                    candidates.Add(challenge);
                }
            }
            if (candidates.Count == 0 && current != null) {
                candidates.Add(current);
            }
            ActualChallengeId = candidates.Count == 0 ? -1 : candidates[UnityEngine.Random.Range(0, candidates.Count)].id;
            LastChallengeTime = DateTime.UtcNow.Ticks;
        }

        public void Awake() {
            instance = this;
        }

        public void Start() {
            LevelOperations.Instance.subscribe<EndGame>(PauseCheckers);
            LevelOperations.Instance.subscribe<Resurrect>(ResumeCheckers);
            if (GetActualChallenge() == null) {
                RandomPickChallenge();
            }
            Challenge actual = GetActualChallenge();
            if (actual == null) {
                return;
            }
            foreach (ChallengeChecker checker in FindObjectsOfType<ChallengeChecker>()) {
                checker.Check(actual);
            }
        }

        public void OnDestroy() {
            if (instance == this) {
                instance = null;
            }
        }

        /// <summary>
        /// Only the current challenge is paid: its reward is added to the run's coins and listed
        /// among the run's highlights, its count rises and the next challenge is picked.
        /// </summary>
        public void ConfirmChallenge(Challenge challenge) {
            if (challenge == null || challenge.id != ActualChallengeId) {
                return;
            }
            string title = challenge.Type.GetName();
            int reward = challenge.Type.GetReward();
            challenge.userData++;
            LevelStats.Instance.bonusMoney += reward;
            if (gameHighlights != null) {
                gameHighlights.Add(title, reward.ToString(), highlightIcon);
            }
            RandomPickChallenge();
        }

        /// <summary>
        /// The challenge is checked during the run only: checking stops when the game ends and
        /// goes on after a revive.
        /// </summary>
        private void PauseCheckers() {
            pausedCheckers.Clear();
            foreach (ChallengeChecker checker in FindObjectsOfType<ChallengeChecker>()) {
                if (checker.enabled) {
                    pausedCheckers.Add(checker);
                    checker.enabled = false;
                }
            }
        }

        private void ResumeCheckers() {
            foreach (ChallengeChecker checker in pausedCheckers) {
                if (checker != null) {
                    checker.enabled = true;
                }
            }
            pausedCheckers.Clear();
        }
    }
}
