/*
 * Sends the local user's id to Unity Analytics at the first sign-in on any platform after Start,
 * once per component, and stays subscribed until it is destroyed.
 */
using UnityEngine;
using UnityEngine.Analytics;
namespace Beldera.Gameserver{
public class UserAnalytics : MonoBehaviour
{
    bool onceDataSent = false;

    public void Start()
    {
        GameserverManager.OnSignedIn += SendStats;
    }

    public void OnDestroy()
    {
        GameserverManager.OnSignedIn -= SendStats;
    }

    public void SendStats(Platform pl)
    {
        if (!onceDataSent)
        {
            Analytics.SetUserId(GameserverManager.LocalUser.id);
            onceDataSent = true;
        }
    }
}
}
