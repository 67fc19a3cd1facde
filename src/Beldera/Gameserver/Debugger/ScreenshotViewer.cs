/*
 * Loads a screenshot from the given URL into the destination Image through Connection.
 */
using Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Beldera.Gameserver.Debugger
{
    public class ScreenshotViewer : MonoBehaviour {

        public Image destination;

        public void ShowScreenshot(string url)
        {
            Connection.Instance.LoadImage(url, destination);
        }
    }
}
