/*
 * Ties push registration to sign-in, requesting a device token or resending a stored one.
 */
using UnityEngine;

namespace Beldera.Gameserver
{
  public class NotificationRegistrationConnector : MonoBehaviour
  {
    static GameserverManager.SignInAction sl;

    public void RegisterNotification()
    {
      // Each call adds another handler, so calling this twice registers twice per sign-in.
      GameserverManager.OnSignedIn += platform =>
      {
        Debug.Log("**** notification registering after sign");
        if (string.IsNullOrEmpty(NotificationManager.deviceIdToken))
          Singleton<NotificationManager>.Instance.RegisterForRemoteNotifications();
        else
          GameserverManager.RegisterForPush(NotificationManager.deviceIdToken);
      };
    }


  }
}
