/*
 * Shows a "GestureUnlocked" popup once for each purchased in-app product that unlocks a gesture.
 * It marks the product's isRead flag so the popup is not shown again. In play it runs after each
 * EndGame event; in menu mode it runs from Start, and only within the first ten seconds after the
 * application started.
 */
using System.Collections;
using System.Collections.Generic;
using Beldera.InApp;
using Beldera.JSONBase;
using CielaSpike;
using Gesturator;
using UnityEngine;

namespace Gesturator
{
    /// <summary>
    /// Resolves newly unlocked gestures, and show dialog.
    /// </summary>
    public class ResolveNewUnlockedGestures : MonoBehaviour
    {
        public bool menuMode;

        public void Awake()
        {
            if (!menuMode)
            {
                LevelOperations.Instance.subscribe<EndGame>(ResolveNewGestures);
            }
        }

        public void Start()
        {
            if (menuMode && Time.realtimeSinceStartup < 10F) ResolveNewGestures();
        }

        private void ResolveNewGestures()
        {
            Task task;
            // The coroutine is started through CielaSpike's async runner, so its first step
            // returns to the Unity main thread before it touches the database, the store or the
            // popups.
            this.StartCoroutineAsync(ResolveNewGesturesAsync(), out task);
        }

        private IEnumerator ResolveNewGesturesAsync()
        {
            yield return Ninja.JumpToUnity;
            Database<GestureJSON.IAPJson> jsonDb = JSONBaseManager.getDatabase<GestureJSON.IAPJson>();
            if (jsonDb != null)
            {
                Dictionary<string, SKU> inappData = IAPStoreManager.Instance.products;
                foreach (KeyValuePair<int, GestureJSON.IAPJson> gsJson in jsonDb.data)
                {
                    if (gsJson.Value.gestureUnlock != 0)
                    {
                        if (IAPStoreManager.Instance.IsPurchased(gsJson.Value.productId))
                        {
                            // The product id must be a key in the store's products and the unlock
                            // code must match a gesture, since both are used without checks.
                            if (!inappData[gsJson.Value.productId].isRead)
                            {
                                inappData[gsJson.Value.productId].isRead = true;
                                InAppJson json = new InAppJson();
                                var gs = Gesture.GetByCode(gsJson.Value.gestureUnlock);
                                json.gestureUnlock = gs.gesture;
                                var instance = InAppJson.getPopup("GestureUnlocked");
                                instance.SetActive(true);
                                json.ApplyToPopup(instance.GetComponent<InAppGui>());
                            }
                        }
                    }
                }
                Debug.Log("In app data goes here!!!");
            }

            yield return null;
        }
    }
}
