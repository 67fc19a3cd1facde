/*
 * Opens the configured content in the shared popup window from a UI event, optionally pushing the
 * current popup onto the back stack, using specificWidth when it is non-zero.
 */
using UnityEngine;

namespace Popup
{
    public class PopupWindowInvoker : MonoBehaviour 
    {
        public GameObject content;
        public string header;
        public int specificWidth;
        public bool allowTrace;
        public void Invoke()
        {
            PopupWindow.instance.ShowPopup(content, header, true, null, allowTrace, false, specificWidth, false);
        }
    }
}
