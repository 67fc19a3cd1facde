/*
 * Keeps one shared gesturator scale in sync with the float stored under the gesturatorSize key. A
 * data store listener calls UpdateScale, and so does per-frame polling when liveUpdate is on.
 * UpdateScale copies the stored size into the static Scale and into this transform's x and y, then
 * raises OnGesturatorScaleChange only when the value changed. SetSize writes the store first and
 * then rereads it, so every path ends in UpdateScale.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Gesturator
{
    /// <summary>
    /// Watches data store for change, then updates gesturator scale from it.
    /// </summary>
    public class GesturatorScaler : MonoBehaviour
    {
        public const string GesutatorSizeKey = "gesturatorSize";

        public static event Action OnGesturatorScaleChange;

        private static float scale = 1.2f;

        public static float Scale
        {
            get { return scale; }
        }

        public bool liveUpdate;
        public Transform tr;
        public float size;

        SyleMex.UpdateAction action;
        public void Awake()
        {
            tr = transform;
            UpdateScale();
            // A stored size of about zero means none was saved yet. E.g. with 0 stored,
            // UpdateScale sets size to 0, then SetSize(1.2) stores 1.2 and the reread fires the
            // change event.
            if (Mathf.Approximately(size, 0))
            {
                SetSize(1.2f);
            }
        }
        public void OnEnable()
        {
            tr = transform;
            // The returned handle is kept so OnDestroy can remove exactly this listener; it stays
            // while the component is disabled.
            SyleMex.DataStore.RemoveListenerUpdated(action);
            action = SyleMex.DataStore.AddListenerUpdated(UpdateScale, GesutatorSizeKey);
        }

        public void OnDestroy()
        {
            SyleMex.DataStore.RemoveListenerUpdated(action);
        }
        public void Update()
        {
            if (liveUpdate)
            {
                UpdateScale();
            }
            else
            {
                // Without liveUpdate the component switches itself off on its first frame, leaving
                // later updates to the store listener.
                enabled = false;
            }
        }

        public void UpdateScale()
        {
            var oldSize = size;
            size = SyleMex.DataStore.Instance.GetFloat(GesutatorSizeKey);
            scale = size;
            transform.localScale = new Vector3(size, size, 1);
            if (!Mathf.Approximately(size, oldSize))
            {
                OnOnGesturatorScaleChange();
            }
        }

        public void SetSize(float size)
        {
            if (Mathf.Approximately(size, 0))
            {
                size = 1f;
            }
            scale = size;
            SyleMex.DataStore.Instance.SetFloat(GesutatorSizeKey, size);
            UpdateScale();
        }

        private static void OnOnGesturatorScaleChange()
        {
            var handler = OnGesturatorScaleChange;
            if (null != handler)
                handler();
        }
    }
}
