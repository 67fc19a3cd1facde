/*
 * Form that files a new report or, when subreport is non-zero, a subreport under that report,
 * attaching any cached screenshot ids before closing its popup.
 */
using Popup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Beldera.Gameserver.Debugger
{
    public class UIReportAdd : MonoBehaviour {

        public int category = 0;
        public int subreport = 0;
        public TMP_InputField nameField;
        public TMP_InputField descritpionField;
        public Button btn;

        public void Send()
        {
            // A top-level report needs a name; a subreport needs a description and sends an empty
            // name.
            if ((!string.IsNullOrEmpty(nameField.text) && subreport == 0) || (subreport != 0 && !string.IsNullOrEmpty(descritpionField.text)))
            {
                Debugger.Instance.SendReport(
                    (subreport != 0) ? string.Empty : nameField.text,
                    descritpionField.text,
                    GameserverManager.LocalUser.name,
                    category,
                    subreport,
                    (ScreenhotManager.instance != null) ? ScreenhotManager.instance.GetScreenshots() : string.Empty
                    );
                // The screenshot ids were already passed above, so the cache can be cleared; the
                // button stays disabled so the form cannot be sent twice.
                btn.interactable = false;
                if (ScreenhotManager.instance != null)
                {
                    ScreenhotManager.instance.ClearCache();
                }
                // The upload coroutine runs on Debugger, so going back a second later does not
                // stop it.
                Invoke("Autoback", 1);
            }
        }

        public void Autoback()
        {
            PopupWindow.instance.Back();
        }
    }
}
