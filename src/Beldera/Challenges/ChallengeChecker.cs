/*
 * Defines the challenge kinds, the progress widget and the base class for challenge checkers. Each
 * kind builds its display name as "name|value" and its reward from the owning Challenge's userData
 * level. A kind finds its owning Challenge lazily, by scanning the Challenge database for the
 * entry whose Type is this instance, and caches it. Kinds that name a specific trick pick it
 * through TypeWithSpecialSelect. That pick is stored in ChallengeManager's shared custom value,
 * stamped with LastChallengeTime, so it is chosen once per challenge start and reused afterwards.
 * Checkers report progress to UIChallengeVisualiser, which grows its visual while progress moves
 * and shrinks and hides it once done.
 */
using UnityEngine;
using Leguar.TotalJSON;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using AdvancedInspector;
using Beldera.JSONBase;
using Beldera.Challenges;


namespace Beldera.Challenges {
    /// <summary>
    /// Base challenge kind: by default it has a plain name and a flat reward, can always be done
    /// and has no trick preview.
    /// </summary>
    [System.Serializable]
    public class Type {
        public string name;
        /// <summary>
        /// Kept out of both Unity and Newtonsoft serialization, so after loading it is null until
        /// Parent recovers it by scanning the database.
        /// </summary>
        [NonSerialized, JsonIgnore]
        private Challenge parent;
        public int reward;


        public virtual string GetName() {
            // A null name becomes an empty string, so the subclasses' concatenation never prints
            // "null".
            return name == null ? string.Empty : name;
        }

        public virtual bool CanBeDone() {
            return true;
        }
        public virtual int GetReward() {
            return reward;
        }

        public virtual string GetTrickPreviewName() {
            return string.Empty;
        }


        [JsonIgnore]
        public virtual Challenge Parent {
            get {
                // The lookup compares by reference, so only the exact instance held by a Challenge
                // matches. While nothing matches, parent stays null and every access repeats the
                // scan.
                if (parent == null) {
                    Database<Challenge> all = JSONBaseManager.getDatabase<Challenge>();
                    foreach (var e in all.data) {
                        if (e.Value.Type == this) {
                            parent = e.Value;
                            break;
                        }
                    }
                }
                return parent;
            }
            set {
                parent = value;
            }
        }
    }

    /// <summary>
    /// Singleton progress badge that checkers drive through ChangeProgress. Update eases its scale
    /// towards targetScale every frame.
    /// </summary>
    public class UIChallengeVisualiser : Singleton<UIChallengeVisualiser> {
        public GameObject visual;
        public float progress;
        public UnityEngine.UI.Image progressImage;
        public bool progressChanging;
        /// <summary>
        /// Frame of the last real progress change; Update reads it to set progressChanging.
        /// </summary>
        private int changeFrame;

        /// <summary>
        /// 1 while progress is moving, inActiveScale when progress is zero or unchanged, and 0 once
        /// done.
        /// </summary>
        public float targetScale;
        public float scale;
        public float lerpSpeed = 5;
        public float inActiveScale = .65f;

        // Use this for initialization
        public void OnEnable() {
            // Starts hidden when no challenge is active. ChangeProgress shows it again on the
            // first non-final change.
            if (ChallengeManager.GetActualChallenge() == null) {
                visual.SetActive(false);
            }
        }

        public void ChangeProgress(float progress) {
            // Checkers call this every frame, so an unchanged value only caps the target at
            // inActiveScale. For example, reporting 0.3 twice first sets the target to 1, then
            // caps it to 0.65, so the badge swells only while progress moves.
            if (Mathf.Approximately(progress, this.progress)) {
                targetScale = Mathf.Min(targetScale, inActiveScale);
                return;
            } else {
                this.progress = progress;
                progressImage.fillAmount = progress;
                changeFrame = Time.frameCount;
                // Values above 1 also count as done; a run that overshoots to 1.02 is finished.
                var isDone = Mathf.Approximately(progress, 1f) || this.progress > 1;
                // A finishing report does not re-show a badge that is already hidden.
                if (!visual.activeSelf && !isDone) { visual.SetActive(true); }
                // Example: 1 gives 0 (shrink away), 0 gives 0.65, and 0.4 gives 1.
                targetScale = (isDone) ? 0 : Mathf.Approximately(progress, 0f) ? inActiveScale : 1;
            }
        }

        public void Update() {
            // True on the frame of the change and on the frame after it.
            progressChanging = (changeFrame + 1 >= Time.frameCount);
            // Growing is three times faster than shrinking: with lerpSpeed 5 at 60 fps, the factor
            // is 0.25 per frame to grow and about 0.083 to shrink. Unscaled time keeps it
            // animating when the time scale changes.
            scale = Mathf.Lerp(scale, targetScale, (targetScale > scale) ? (Time.unscaledDeltaTime * lerpSpeed * 3) : (Time.unscaledDeltaTime * lerpSpeed));
            visual.transform.localScale = new Vector3(scale, scale, 1);
            // Deactivates the badge once it has shrunk to about zero, normally after a done
            // report.
            if (Mathf.Approximately(scale, 0)) {
                visual.SetActive(false);
            }
        }
    }


    /// <summary>
    /// The target shown is userData + countStart; with userData 2 and countStart 10 the name reads
    /// "name|12". The reward grows by rewardByCount per level.
    /// </summary>
    [System.Serializable]
    public class ComboChallenge : Type {
        public int countStart = 10;
        public int rewardByCount;


        public override string GetName() {
            // "wait for connect" is shown while no owning Challenge has been found.
            return (Parent != null) ? name + "|" + (Parent.userData + countStart) : "wait for connect";
        }

        public override int GetReward() {
            // Assumes Parent is resolved; unlike GetName it has no fallback.
            return reward + rewardByCount * Parent.userData;
        }
    }

    [System.Serializable]
    public class RunChallegne : Type {
        public int countStart = 100;
        public int lengthMultiplier = 100;
        public int rewardByCount;

        public override string GetName() {
            return (Parent != null) ? name + "|" + (Parent.userData * lengthMultiplier + countStart) : "wait for connect";
        }

        public override int GetReward() {
            return reward + rewardByCount * Parent.userData;
        }
    }

    [System.Serializable]
    public class StayChallegne : Type {
        public int countStart = 10;
        public int timeMultiplier = 10;
        public int rewardByCount;

        public override string GetName() {
            return (Parent != null) ? name + "|" + (Parent.userData * timeMultiplier + countStart) : "wait for connect";
        }

        public override int GetReward() {
            return reward + rewardByCount * Parent.userData;
        }
    }

    [System.Serializable]
    public class TrickOnTopChallegne : Type {
        public string trickName;
        public int rewardByCount;

        public override int GetReward() {
            return reward + rewardByCount * Parent.userData;
        }

        public override string GetName() {
            return (Parent != null) ? name + "|" + (Parent.userData + 1) : "wait for connect";
        }

        public override string GetTrickPreviewName() {
            return trickName;
        }

        public override bool CanBeDone() {
            // Doable only if a TrickInfo with exactly this name is unlocked (userData > 0) or
            // allowed by default. If no name matches, it cannot be done.
            Database<TrickInfo> infos = JSONBaseManager.getDatabase<TrickInfo>();
            foreach (var trick in infos.data) {
                if (trick.Value.name.Equals(trickName)) {
                    if (trick.Value.userData > 0 || trick.Value.defaultAllowed) {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    [System.Serializable]
    public class NearTrickChallenge : Type {
        public string trickName;
        public int rewardByCount;

        public override int GetReward() {
            return reward;
        }

        public override string GetName() {
            return (Parent != null) ? name + "|" + (Parent.userData + 1) : "wait for connect";
        }

        public override bool CanBeDone() {
            // Same unlock test as TrickOnTopChallegne: a matching trick must be unlocked or
            // allowed by default.
            Database<TrickInfo> infos = JSONBaseManager.getDatabase<TrickInfo>();
            foreach (var trick in infos.data) {
                if (trick.Value.name.Equals(trickName)) {
                    if (trick.Value.userData > 0 || trick.Value.defaultAllowed) {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    [System.Serializable]
    public class DontTurnChallenge : Type {
        public int rewardByCount;

        public override int GetReward() {
            return reward + rewardByCount * Parent.userData;
        }

        public override string GetName() {
            return (Parent != null) ? name + "|" + (Parent.userData + 1) : "wait for connect";
        }
    }

    [System.Serializable]
    public class MulticountTrickChallegne : TypeWithSpecialSelect {
        public int countStart = 3;
        public float countMultiplier = 0.2f;
        public int rewardByCount;


        public override string GetName() {
            return (Parent != null) ? name + "|" + GetCheckName() : "wait for connect";
        }

        /// <summary>
        /// A count of zero or less uses the level's count. A given count builds the name for a
        /// larger combo, which MulticountTrickChecker uses to accept higher counts.
        /// </summary>
        public string GetCheckName(int count = -1) {
            if (count <= 0) {
                return GetCheckCount() + "x " + GetSpecial();
            } else {
                return count + "x " + GetSpecial();
            }
        }

        public override string GetTrickPreviewName() {
            return GetSpecial();
        }

        public int GetCheckCount() {
            return (int)(Parent.userData * countMultiplier) + countStart;
        }
        public override int GetReward() {
            return reward + rewardByCount * Parent.userData;
        }

        [AdvancedInspector.Inspect]
        protected override string PickCustom() {
            Database<TrickInfo> infos = JSONBaseManager.getDatabase<TrickInfo>();
            TrickInfo leastUsed = null;
            foreach (var trick in infos.data) {
                // Eligible means unlocked, multi-countable, not a variant (similarTo == -1) and
                // not allowed by default.
                if (trick.Value.userData > 0 && trick.Value.multiCountable && trick.Value.similarTo == -1 && !trick.Value.defaultAllowed) {
                    if (leastUsed == null || trick.Value.userData < leastUsed.userData) {
                        leastUsed = trick.Value;
                    }
                }
            }
            if (leastUsed == null) { return "missing trick"; }
            return leastUsed.name;
        }

        public override bool CanBeDone() {
            Database<TrickInfo> infos = JSONBaseManager.getDatabase<TrickInfo>();
            foreach (var trick in infos.data) {
                // Uses the same filter as PickCustom, so this is true exactly when PickCustom can
                // find a trick.
                if (trick.Value.userData > 0 && trick.Value.multiCountable && !trick.Value.defaultAllowed && trick.Value.similarTo == -1) {
                    return true;
                }
            }
            return false;
        }
    }

    [System.Serializable]
    public class TrickChallegne : TypeWithSpecialSelect {
        public int countStart = 3;
        public float countMultiplier = 0.2f;
        public int rewardByCount;
        /// <summary>
        /// Index into the eligible tricks sorted by ascending userData; it is clamped to the last
        /// entry.
        /// </summary>
        public int mostUnusedTrickInLine;


        public override string GetName() {
            return (Parent != null) ? name + "|" + GetCount() + "," + GetSpecial() : "wait for connect";
        }

        public override string GetTrickPreviewName() {
            return GetSpecial();
        }

        public int GetCount() {
            return (int)(Parent.userData * countMultiplier) + countStart;
        }

        public override int GetReward() {
            return reward + rewardByCount * Parent.userData;
        }

        [AdvancedInspector.Inspect]
        protected override string PickCustom() {
            Database<TrickInfo> infos = JSONBaseManager.getDatabase<TrickInfo>();
            List<TrickInfo> sortedByUnused = new List<TrickInfo>();
            foreach (var trick in infos.data) {
                if (trick.Value.userData > 0 && !trick.Value.defaultAllowed && trick.Value.similarTo == -1) {
                    sortedByUnused.Add(trick.Value);
                }
            }
            // Sorts ascending by userData. List.Sort is not stable, so the order of tied tricks is
            // not fixed.
            sortedByUnused.Sort((TrickInfo p1, TrickInfo p2) => p1.userData.CompareTo(p2.userData));
            // An empty result means no eligible trick; GetSpecial treats that as a reason to pick
            // another challenge.
            if (sortedByUnused.Count == 0) { return string.Empty; }
            // With 3 eligible tricks and mostUnusedTrickInLine 5, the index clamps to 2, the most
            // used of them.
            return sortedByUnused[Mathf.Min(sortedByUnused.Count - 1, mostUnusedTrickInLine)].name;
        }

        public override bool CanBeDone() {
            Database<TrickInfo> infos = JSONBaseManager.getDatabase<TrickInfo>();
            foreach (var trick in infos.data) {
                if (trick.Value.userData > 0 && !trick.Value.defaultAllowed && trick.Value.similarTo == -1) {
                    return true;
                }
            }
            return false;
        }
    }

    public abstract class TypeWithSpecialSelect : Type {
        [JsonIgnore]
        protected string tempCustom = string.Empty;


        protected abstract string PickCustom();

        public string GetSpecial() {
            // Repicks only when the stored pick is stamped with a different challenge start time
            // and this type's Parent is the active challenge; otherwise the earlier pick is
            // reused.
            if (ChallengeManager.LastChallengeTime != ChallengeManager.ChallengeCustomTime && ChallengeManager.ActualChallengeId == Parent.id) {
                string val = PickCustom();
                if (string.IsNullOrEmpty(val) && ChallengeManager.GetActualChallenge() == Parent) //pokud je to null a stale to stejny challenge
                {
                    // Bumps Parent.userData2 and asks ChallengeManager for another challenge. The
                    // empty value is still stored below.
                    Parent.userData2++;
                    ChallengeManager.RandomPickChallenge();
                }
                ChallengeManager.ChallengeCustomValue = val;
                ChallengeManager.ChallengeCustomTime = ChallengeManager.LastChallengeTime;
                tempCustom = val;
            }
            // An instance without its own pick takes the shared value, so every caller shows the
            // active challenge's trick.
            if (tempCustom == string.Empty) {
                tempCustom = ChallengeManager.ChallengeCustomValue;
            }
            return tempCustom;
        }
    }

    /// <summary>
    /// Watches the player for one kind of challenge; Check arms it with the current challenge, or
    /// disables it when the challenge is of another kind.
    /// </summary>
    public abstract class ChallengeChecker : MonoBehaviour {
        public abstract void Check(Challenge challenge);
    }
}
