/*
 * A gesture record loaded from the JSON database that decides first whether the player may use it
 * at all, then whether it is allowed at the current moment. Availability combines the level or
 * in-app unlock with trick ownership. It is cached until resolveAvailability runs again, which
 * GestureTrickMapper does after every remap. resolveIfAllowed walks the root's check positions and
 * flips the allowed state through the conditions. It copies the allowing condition's step,
 * autoRun, destination state and alias into the runtime fields.
 */
using System;
using System.Collections.Generic;
using AdvancedInspector;
using Beldera.InApp;
using Beldera.JSONBase;
using Newtonsoft.Json;
using UnityEngine;

namespace Gesturator
{
    [Serializable]
    public class Gesture : Storable, IEquatable<int>, IEquatable<Gesture>
    {
        /// <summary>
        /// Shared by all gestures; resolveIfAllowed appends to it only when deepLog is set, and
        /// getDeepLog joins it with newlines.
        /// </summary>
        public static List<string> deepLogHistory = new List<string>();
        public bool singleResolvePoint;
        GesturatorRoot context = null;
        public int gesture;
        public bool defaultAllowed;
        public int levelToUnlock;
        public string unlockedByInApp;


        public enum Availability
        {
            Unresolved, False, True
        }

        [SerializeField]
        [Collection(AlwaysExpanded = true)]
        [CreateDerived]
        public GestureCondition[] conditions;

        [NonSerialized]
        [ReadOnly]
        public int allowedByCheckPosition;
        [NonSerialized]
        [ReadOnly]
        public int stepAfterState;
        [NonSerialized]
        [ReadOnly]
        public bool autoRun;
        [NonSerialized]
        [ReadOnly]
        public int destinationState;
        [NonSerialized]
        [ReadOnly]
        public int alias;
        public bool isAllowed = false;

        [NonSerialized]
        [HideInInspector]
        public GestureCondition allowedByCondition;

        [NonSerialized]
        [HideInInspector]
        Availability _availability = Availability.Unresolved;

        [JsonIgnore]
        [Inspect]
        public Availability availability
        {
            get
            {
                if (_availability == Availability.Unresolved)
                {
                    // Computed on first read; later changes to level or purchases show only after
                    // resolveAvailability is called again.
                    resolveAvailability();
                }
                return _availability;
            }
        }

        [NonSerialized]
        List<TrickInfo> _tricks;
        [Inspect()]
        [ReadOnly(true)]
        [JsonIgnore]
        public List<TrickInfo> tricks
        {
            get
            {
                if (_tricks == null)
                {
                    // The mapper assigns the list of each gesture held in the database through the
                    // setter, so such a gesture has its list afterwards.
                    GestureTrickMapper.MapTricksToGestures();
                }
                return _tricks;
            }
            set { _tricks = value; }
        }

        /// <summary>
        /// Lets the mapper check for an existing list without going through the tricks getter,
        /// which would call back into the mapper.
        /// </summary>
        public bool hasTricks()
        {
            return _tricks != null;
        }

        public Gesture(GesturatorRoot context)
        {
            this.context = context;
        }

        public Gesture(int gesture)
        {
            this.gesture = gesture;
        }

        public Gesture()
        {
        }

        public static string getDeepLog()
        {
            return string.Join("\n", deepLogHistory.ToArray());
        }

        public bool resolveLocked()
        {
            // Locked only when the level is below levelToUnlock and none of the unlocking
            // purchases holds; outside play mode a non-empty unlockedByInApp counts as unlocked
            // without asking the store.
            return
                !(Beldera.Tetrun.Info.GetLevel() >= levelToUnlock
                  || (
                    (unlockedByInApp != string.Empty
                     && (!Application.isPlaying
                         || Beldera.InApp.IAPStoreManager.Instance.IsPurchased(unlockedByInApp))) ||
                    IAPStoreManager.Instance.IsPurchased("com.tetrun.gestureall")
                    || IAPStoreManager.Instance.IsPurchased("com.tetrun.premium")));
        }

        public bool unlockedWithInApp()
        {
            return unlockedByInApp != string.Empty && Beldera.InApp.IAPStoreManager.Instance.IsPurchased(unlockedByInApp)
                   || Beldera.InApp.IAPStoreManager.Instance.IsPurchased("com.tetrun.gestureall")
                   || Beldera.InApp.IAPStoreManager.Instance.IsPurchased("com.tetrun.premium");
        }

        public void resolveAvailability()
        {
            var isFilled = !resolveLocked();
            // Codes above 9 also need at least one usable trick: each default-allowed trick adds
            // 1, and the others add their userData. E.g. tricks with userData 0 and 2 give 2, so
            // the gesture stays filled; all zeros give 0 and it fails.
            if (isFilled && gesture > 9)
            {
                int filled = 0;
                foreach (TrickInfo trick in tricks)
                {
                    if (trick.defaultAllowed)
                    {
                        filled++;
                    }
                    else
                    {
                        filled += trick.userData;
                    }
                }

                isFilled = filled > 0;
            }

            // defaultAllowed makes the gesture available even when it is locked or has no usable
            // trick.
            _availability = (!isFilled && !defaultAllowed) ? Availability.False : Availability.True;
        }

        public static Gesture GetByCode(int gesture)
        {
            // Linear scan of the database by code, returning the first match or null.
            foreach (KeyValuePair<int, Gesture> pair in JSONBaseManager.getDatabase<Gesture>().data)
            {
                if (pair.Value.gesture == gesture) return pair.Value;
            }

            return null;
        }

        public void resolveIfAllowed(bool deepLog=false)
        {
            var newAllowed = false;
            if (availability == Availability.False)
            {
                isAllowed = false;
                return;
            }

            // With no root, no motion control or no level, every available gesture is allowed.
            if (context == null || context.mc == null)
            {
                isAllowed = true;
                return;
            }

            if (!Level.Exists)
            {
                isAllowed = true;
                return;
            }
            // The walk starts from defaultAllowed, and conditions then switch it back and forth.
            newAllowed = defaultAllowed;

            GestureCondition by = null;
            CheckPosition prev = null;

            if (deepLog)
            {
                deepLogHistory.Add("START OF DEEPLOG *************************** \n gesture: " + gesture);
            }
            for (int i = 0; i < context.checkPositions.Length; i++)
            {
                if (deepLog)
                {
                    deepLogHistory.Add("Start position " + i);
                }
                // Position 0 is always checked; later positions are used only while the gesture is
                // still disallowed, and never with singleResolvePoint.
                if ((newAllowed || singleResolvePoint) && i > 0)
                {
                    break;
                }
                // A position equal to the previous one is skipped, since its conditions were just
                // evaluated.
                if (context.checkPositions[i] != prev)
                {
                    for (int j = 0; conditions != null && j < conditions.Length; j++)
                    {
                        // Only conditions that would change the current state are evaluated, so
                        // they can toggle in order. E.g. with defaultAllowed false and conditions
                        // [allow A, remove B], A passing allows the gesture, then B is evaluated
                        // and, if it passes, removes it again.
                        if (conditions[j].result != newAllowed)
                        {
                            if (
                                (conditions[j]._fromState == context.checkPositions[i].stateHash ||
                                 conditions[j]._fromState == 0))
                            {
                                var cond = conditions[j].conditionResult(context, context.checkPositions[i]);
                                if (deepLog)
                                {
                                    deepLogHistory.Add(j + " cond " + conditions[j].ToString() + " = " + cond);
                                }
                                if (cond)
                                {
                                    newAllowed = conditions[j].result;
                                    if (newAllowed)
                                    {
                                        stepAfterState = conditions[j].stepAfterStateWithOffset;
                                        autoRun = conditions[j].autoRun;
                                        destinationState = conditions[j]._toState;
                                        alias = conditions[j].alias;
                                        by = conditions[j];
                                        allowedByCondition = by;
                                    }
                                }
                                // Records the last position where a matching condition was
                                // evaluated, whether or not it passed.
                                allowedByCheckPosition = i;
                            }
                        }
                    }
                }
                prev = context.checkPositions[i];
                allowedByCondition = by;
            }

            if (deepLog)
            {
                deepLogHistory.Add("result: " + newAllowed);
            }
            isAllowed = newAllowed;
        }

        public void setContext(GesturatorRoot setup)
        {
            context = setup;
        }

        public override string ToString()
        {
            return gesture + (isAllowed ? " :: ACTIVE" : " :: DISABLED");
        }

        public bool Equals(int other)
        {
            return gesture == other;
        }

        public bool Equals(Gesture other)
        {
            return gesture == other.gesture;
        }
    }
}
