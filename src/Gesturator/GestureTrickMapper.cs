/*
 * Links tricks to gestures and derives purchase flags whenever the gesture or trick database
 * reports an update. MapTricksToGestures gives each gesture its sorted trick list, fills
 * trickAllow and slotForTrick, and re-resolves each gesture's availability. It finally calls
 * UpdateConditionPurchase, which sets the purchased flag of every auto terrain rule from ownership
 * of the trick named by its destination state.
 */
using System;
using System.Collections.Generic;
using Beldera.JSONBase;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Gesturator
{
    public static class GestureTrickMapper
    {
        public static Dictionary<int, int[]> trickAllow = new Dictionary<int, int[]>();
        public static Dictionary<int, int> slotForTrick = new Dictionary<int, int>();
        /// <summary>
        /// Both databases are fetched during type initialization, so they must exist before the
        /// mapper is first used.
        /// </summary>
        static Database<Gesture> gestureDb = JSONBaseManager.getDatabase<Gesture>();
        static Database<TrickInfo> trickInfoDb = JSONBaseManager.getDatabase<TrickInfo>();
        static Dictionary<string, bool> allowByStates = new Dictionary<string, bool>();

        static GestureTrickMapper()
        {
            gestureDb.onUpdated.AddListener(onGestureDbUpdated);
            trickInfoDb.onUpdated.AddListener(onTrickInfoDbUpdated);
        }
        static void updateAllowByStates()
        {
            allowByStates.Clear();
            foreach (var trick in trickInfoDb.data)
            {
                var allow = false;
                if (trick.Value.similarTo!=-1)
                {
                    // A trick with similarTo set takes its ownership from the trick stored under
                    // that key.
                    allow = (trickInfoDb.data[trick.Value.similarTo].userData > 0 || trickInfoDb.data[trick.Value.similarTo].defaultAllowed);
                }
                else
                {
                    allow = (trick.Value.userData > 0 || trick.Value.defaultAllowed);
                }
                // Add throws on a repeated stateName, so state names must be unique across tricks.
                allowByStates.Add(trick.Value.stateName, allow);
            }
        }

        public static void UpdateConditionPurchase()
        {
            updateAllowByStates();
            foreach (var gs in gestureDb.data)
            {
                foreach (var condition in gs.Value.conditions)
                {
                    if (condition is AutoGestureCondition)
                    {
                        var gs2 = ((AutoGestureCondition) condition).gesture;
                        // fromTransition must contain " -> ", and the part after it is the
                        // destination state. E.g. "Run -> Flip" checks the trick for Flip, and a
                        // state with no trick counts as purchased.
                        var arrow = gs2.fromTransition.Split(new string[] {" -> "}, StringSplitOptions.None);
                        if (allowByStates.ContainsKey(arrow[1]))
                        {
                            gs2.purchased = allowByStates[arrow[1]];
                        }
                        else
                        {
                            gs2.purchased = true;
                        }
                    }
                }
            }
        }

        public static void MapTricksToGestures()
        {
            Dictionary<int, List<TrickInfo>> gestureTricksMapping = new Dictionary<int, List<TrickInfo>>();
            foreach (var gestureData in gestureDb.data)
            {
                // An existing list is reused and cleared; hasTricks avoids the tricks getter,
                // which would call back into this method.
                var tricks = gestureData.Value.hasTricks() ? gestureData.Value.tricks : new List<TrickInfo>();
                tricks.Clear();
                // Gesture codes must be unique, since Add throws on duplicates; tricks naming an
                // unknown code are dropped below.
                gestureTricksMapping.Add(gestureData.Value.gesture, tricks);
            }

            foreach (KeyValuePair<int, TrickInfo> trick in trickInfoDb.data)
            {
                if (gestureTricksMapping.ContainsKey(trick.Value.gesture))
                {
                    gestureTricksMapping[trick.Value.gesture].Add(trick.Value);
                }
            }

            trickAllow.Clear();
            slotForTrick.Clear();
            foreach (var gestureData in gestureDb.data)
            {
                gestureTricksMapping[gestureData.Value.gesture].Sort();
                gestureData.Value.tricks = gestureTricksMapping[gestureData.Value.gesture];
                List<int> allowForGesture = new List<int>();
                foreach (TrickInfo trickInfo in gestureTricksMapping[gestureData.Value.gesture])
                {
                    // Only tricks that are neither default-allowed nor variants of another get a
                    // slot, and slots are 1-based. E.g. an owned id 4 and an unowned id 7 give
                    // trickAllow [4, -1] and slotForTrick {4: 1, 7: 2}.
                    if (!trickInfo.defaultAllowed && trickInfo.similarTo == -1)
                    {
                        allowForGesture.Add(trickInfo.userData > 0 || trickInfo.defaultAllowed ? trickInfo.id : -1);
                        slotForTrick.Add(trickInfo.id, allowForGesture.Count);
                    }
                }

                
                trickAllow.Add(gestureData.Value.gesture, allowForGesture.ToArray());
                gestureData.Value.resolveAvailability();
            }
            UpdateConditionPurchase();
        }

        static void onGestureDbUpdated()
        {
            MapTricksToGestures();
        }
        static void onTrickInfoDbUpdated()
        {
            MapTricksToGestures();
        }
    }
}
