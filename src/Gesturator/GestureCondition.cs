/*
 * One step of a gesture's decision: a set of rules that must all pass, the allow or remove result
 * applied when they do, and the animator states it applies from and leads to. States are stored as
 * animator name hashes, with 0 meaning any state. The inspector shows them as names through
 * AnimatorStateSniffer. conditionResult evaluates the rules for a check position and leaves
 * stepAfterStateWithOffset with the rule's step offset added, which Gesture copies when the
 * condition allows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Gesturator
{
    [Serializable]
    public class GestureCondition
    {
        /// <summary>
        /// List of rules, that all needs to be resolved for true.
        /// </summary>
        [SerializeField]
        [CreateDerived]
        [Inspect("inspectRule")]
        [Background(r: 1)]
        public Rule[] rules;

        /// <summary>
        /// If result == true then gesture is allowed.
        /// </summary>
        [Inspect("inspectIfNotDerived")]
        public bool result;
        [Inspect("inspectToState")]
        public int stepAfterState;
        /// <summary>
        /// Recomputed on each conditionResult call as stepAfterState plus the last evaluated rule's
        /// offsetToDestinationStep; e.g. 3 plus an AutoTerrainCheck match two steps ahead gives 5.
        /// </summary>
        [NonSerialized]
        [HideInInspector]
        public int stepAfterStateWithOffset;
        [Inspect("inspectToState")]
        public bool autoRun;
        [SerializeField]
        [HideInInspector]
        public int orderBy;
        [ReadOnly]
        [HideInInspector]
        public int _fromState;

        [ReadOnly]
        [HideInInspector]
        public int _toState;
        [Inspect("inspectToState")]
        public int alias;

        public GestureCondition()
        {
        }

        bool inspectToState()
        {
            return result;
        }

        [Restrict("getStates")]
        [Inspect(1)]
        public string fromState
        {
            get
            {
                if (AnimatorStateSniffer.Instance.hash2name.ContainsKey(_fromState))
                {
                    return AnimatorStateSniffer.Instance.hash2name[_fromState];
                }
                else
                {
                    if (_fromState == 0)
                    {
                        return "Any state";
                    }
                    return "Unknown state";
                }

            }
            set
            {
                // The from state maps only "Any state" to 0; any other text, including "Unknown
                // state", is hashed as a state name.
                if (value.Equals("Any state"))
                {
                    _fromState = 0;
                }
                else
                {
                    _fromState = Animator.StringToHash(value);
                }
            }
        }

        [Restrict("getStates")]
        [Inspect("inspectToState", 1)]
        public string toState
        {
            get
            {
                if (_toState == 0)
                {
                    return "Any state";
                }
                if (AnimatorStateSniffer.Instance.hash2name.ContainsKey(_toState))
                {
                    return AnimatorStateSniffer.Instance.hash2name[_toState];
                }
                return "Unknown state";
            }
            set
            {
                // For the to state, "Unknown state" also maps to 0, so saving an unresolved hash
                // from the inspector turns it into any state.
                if (value.Equals("Any state") || value.Equals("Unknown state"))
                {
                    _toState = 0;
                }
                else
                {
                    _toState = Animator.StringToHash(value);
                }
            }
        }

        /// <summary>
        /// Built on first request and shared by all conditions; if AnimatorStateSniffer was absent
        /// then, the placeholder list stays for as long as this static field lives.
        /// </summary>
        static string[] stateChoices;
        public IList getStates()
        {
            if (stateChoices == null)
            { 
                List<string> list = new List<string>();
                list.Add("Any state");
                if (AnimatorStateSniffer.Exists)
                {
                    list.AddRange(AnimatorStateSniffer.Instance.stateNames);
                }
                else
                {
                    list.Add("! Missing AnimatorStateSniffer in scene to build select.");
                }
                stateChoices = list.ToArray();
            }

            return stateChoices;
        }

        bool inspectIfNotDerived() {
            return GetType() == typeof (GestureCondition);
        }

        bool inspectRule() {
            // Derived conditions show their rules list only when it holds more than one rule,
            // while the plain class always shows it.
            return GetType() == typeof (GestureCondition) || rules.Length > 1;
        }

        public override string ToString()
        {
            if (rules == null)
            {
                return "Add at least 1 rule.";
            }
            var rulesText = string.Empty;
            for (var i = 0; i < rules.Length; i++)
            {
                if (i != 0)
                {
                    rulesText += " && ";
                }
                rulesText += rules[i];
            }
            return (result ? "Allow gesture if: " : "Remove gesture if: ") + rulesText;
        }


        public bool conditionResult(GesturatorRoot context, CheckPosition checkPosition)
        {
            // Null rules fail, while an empty array passes because no rule can fail.
            if (rules == null)
            {
                return false;
            }
            for (var i = 0; i < rules.Length; i++)
            {
                // An empty slot, such as one added in the inspector and not yet filled, is skipped.
                if (rules[i] == null) continue;
                // Each rule gets this condition as parent before resolving, and rules such as
                // AutoTerrainCheck read that parent.
                rules[i].setParet(this);
                var r = rules[i].resolve(context, checkPosition);
                rules[i].lastResult = r;
                // Overwritten for each rule, so the final value comes from the rule that failed or
                // from the last rule.
                stepAfterStateWithOffset = stepAfterState + rules[i].offsetToDestinationStep;

                if (rules[i] != null && !r)
                {
                    return false;

                }
            }

            return true;
        }
    }
}
