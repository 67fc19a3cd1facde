/*
 * Collects the ids of screenshots uploaded through Debugger so that a report can reference them.
 * The static instance, set in Awake, lets UIReportAdd read the joined ids and clear them after
 * sending. The send button is disabled while an upload runs, and the reset button turns on once an
 * id is stored.
 */
using Popup;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

namespace Beldera.Gameserver.Debugger
{
    public class ScreenhotManager : MonoBehaviour {

        public TMP_Text screenshotCount;
        public Button resetButton;
        public Button sendButton;
        /// <summary>
        /// Only successful uploads add an id, since the upload callback gets an empty string on
        /// failure.
        /// </summary>
        private List<string> ids = new List<string>();

        public static ScreenhotManager instance;

        public void Awake()
        {
            instance = this;
        }

        public void MakeScreenshot()
        {
            sendButton.interactable = false;
            Debugger.Instance.SendScreenShot(GameserverManager.LocalUser.name, (string nextId) =>
            {
                if (!string.IsNullOrEmpty(nextId))
                {
                    ids.Add(nextId);
                    resetButton.interactable = true;
                }
                sendButton.interactable = true;
                if (screenshotCount != null)
                {
                    screenshotCount.text = ids.Count.ToString();
                }
            });
        }

        public void ClearCache()
        {
            ids.Clear();
            resetButton.interactable = false;
            if (screenshotCount != null)
            {
                screenshotCount.text = string.Empty;
            }
        }

        /// <summary>
        /// Joins the ids with commas: ids "a" and "b" give "a,b", and an empty list gives an empty
        /// string.
        /// </summary>
        public string GetScreenshots()
        {
            return string.Join(",", ids.ToArray());
        }

    }
}
