/*
 * An inspector test panel for the Facebook manager. InitManager runs the game-server init from an
 * inspector button, and the manager property fetches the Facebook manager from the registered
 * platforms on first use and keeps it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Beldera.Gameserver.Facebook
{
    public class FacebookDebug : MonoBehaviour
    {
        [TextArea()]
        public string output;

        [TextArea()]
        public string apiCall;

        public Text debugText;

        public InputField debugOutput;
        FacebookPlatformManager _manager;

        public void viewOutput(string text)
        {
        }


        FacebookPlatformManager manager
        {
            get
            {
                if (_manager == null)
                {
                    // This indexes the platform dictionary directly, so it throws unless init has
                    // run and a Facebook manager is registered.
                    _manager = (FacebookPlatformManager)GameserverManager.platform[Platform.Facebook];
                }
                return _manager;
            }
        }

        [AdvancedInspector.Inspect()]
        public void TestIt()
        {
        }
        [AdvancedInspector.Inspect()]
        public void Login()
        {
        }

        [AdvancedInspector.Inspect()]
        public void InitManager()
        {
            GameserverManager.init();
        }

        public void TestItGui()
        {
        }
    }
}
