/*
 * Wraps the native plugin's notification service. On enable it subscribes to launch, receive and
 * registration events and reschedules the reminders; on disable it unsubscribes. Incoming
 * notifications go through ProccessNotification, which matches their user-info keys against
 * notificationActions and raises the matching events. A successful remote registration stores the
 * token in the static deviceIdToken and sends it on through GameserverManager.RegisterForPush.
 * RegisterNotification builds a cross-platform local notification and schedules it.
 */
using System.Collections;
using System.Collections.Generic;
using Beldera.Gameserver;
using UnityEngine;
using BestHTTP.JSON;
using VoxelBusters.RuntimeSerialization;
using VoxelBusters.RuntimeSerialization.JSON.JsonDotNet;
using VoxelBusters.Utility;
using Newtonsoft.Json;

using VoxelBusters.NativePlugins;

namespace Beldera.Gameserver
{
  public class NotificationManager : Singleton<NotificationManager, DontDestroyOnLoad>
  {
    /// <summary>
    /// Static, so any code can read it without the instance; it stays null until a registration
    /// returns a non-empty token.
    /// </summary>
    public static string deviceIdToken;

    [System.Serializable]
    public class UnityEventString : UnityEngine.Events.UnityEvent<string>
    {

    }

    [System.Serializable]
    public class NotificationAction
    {
      public string respondForDictionaryKey;
      public NotificationManager.UnityEventString onNotificationClicked;
      public NotificationManager.UnityEventString onNotificationReceived;

      public override string ToString()
      {
        return respondForDictionaryKey == null ? "enter key" : respondForDictionaryKey;
      }
    }

    public NotificationManager.NotificationAction[] notificationActions;

    /// <summary>
    /// When false, OnEnable still cancels and clears the notifications but schedules no reminders.
    /// </summary>
    public bool remindGame           = true;
    /// <summary>
    /// Passed through LanguageManager.Translated before scheduling, as is the text below.
    /// </summary>
    public string remindGameTitle = "Don't you miss the adrenaline?";
    public string remingGameText = "Your friends are beating you by now. Let's run Tetrun!";

    /// <summary>
    /// Scheduled notifications are cancelled and delivered ones cleared first, then two weekly
    /// repeating reminders are scheduled, at 3 days (259200 s) and 7 days (604800 s) from now, each
    /// tagged with gameReminder.
    /// </summary>
    protected void OnEnable()
    {
      // Registering for events should happen in OnEnable since it must always be listening for these events.
      NotificationService.DidFinishRegisterForRemoteNotificationEvent += DidFinishRegisterForRemoteNotificationEvent;
      NotificationService.DidLaunchWithLocalNotificationEvent += DidLaunchWithLocalNotificationEvent;
      NotificationService.DidLaunchWithRemoteNotificationEvent += DidLaunchWithRemoteNotificationEvent;
      NotificationService.DidReceiveLocalNotificationEvent += DidReceiveLocalNotificationEvent;
      NotificationService.DidReceiveRemoteNotificationEvent += DidReceiveRemoteNotificationEvent;

      // Cancelling first keeps repeated enables from stacking more weekly reminders on top of the
      // earlier ones.
      CancelAllLocalNotifications();
      ClearNotifications();
      if (remindGame)
      {
        var title       = Singleton<LanguageManager>.Instance.Translated(remindGameTitle);
        var description = Singleton<LanguageManager>.Instance.Translated(remingGameText);
        // An action whose key is "gameReminder" receives "3" from this reminder and "7" from the
        // next one.
        RegisterNotification(259200, title, description, eNotificationRepeatInterval.WEEK, new Dictionary<string, string>() { { "gameReminder", "3"}});
        RegisterNotification(604800, title, description, eNotificationRepeatInterval.WEEK, new Dictionary<string, string>() { { "gameReminder", "7" } });
      }
    }

    protected void OnDisable()
    {
      // Removes the same handlers that OnEnable added, so a disabled instance no longer reacts to
      // plugin events.
      NotificationService.DidFinishRegisterForRemoteNotificationEvent -= DidFinishRegisterForRemoteNotificationEvent;
      NotificationService.DidLaunchWithLocalNotificationEvent -= DidLaunchWithLocalNotificationEvent;
      NotificationService.DidLaunchWithRemoteNotificationEvent -= DidLaunchWithRemoteNotificationEvent;
      NotificationService.DidReceiveLocalNotificationEvent -= DidReceiveLocalNotificationEvent;
      NotificationService.DidReceiveRemoteNotificationEvent -= DidReceiveRemoteNotificationEvent;
    }

    public void RegisterNotificationTypes(NotificationType _notificationTypes)
    {
      NPBinding.NotificationService.RegisterNotificationTypes(_notificationTypes);
    }

    public NotificationType EnabledNotificationTypes()
    {
      return NPBinding.NotificationService.EnabledNotificationTypes();
    }

    public void RegisterForRemoteNotifications()
    {
      NPBinding.NotificationService.RegisterForRemoteNotifications();
    }

    public void UnregisterForRemoteNotifications()
    {
      NPBinding.NotificationService.UnregisterForRemoteNotifications();
    }

    public string ScheduleLocalNotification(CrossPlatformNotification _notification)
    {
      // Logs the Android title, the body and the fire date, then returns the ID that the plugin
      // assigns.
      PridaVia.CLogger.LogFormat("#notification#Schedule notification: {0}:{1} for time {2}", _notification.AndroidProperties.ContentTitle, _notification.AlertBody, _notification.FireDate);

      // schedule the notification
      return NPBinding.NotificationService.ScheduleLocalNotification(_notification);
    }

    public void CancelLocalNotification(string _notificationID)
    {
      NPBinding.NotificationService.CancelLocalNotification(_notificationID);
    }

    public void CancelAllLocalNotifications()
    {
      NPBinding.NotificationService.CancelAllLocalNotification();
    }

    public void ClearNotifications()
    {
      NPBinding.NotificationService.ClearNotifications();
    }

    private void DidLaunchWithLocalNotificationEvent(CrossPlatformNotification _notification)
    {
      Debug.Log("Application did launch with local notification.");

      // Launch events pass true, so the clicked events fire as well as the received ones.
      ProccessNotification(_notification, true);
    }

    private void DidLaunchWithRemoteNotificationEvent(CrossPlatformNotification _notification)
    {
      Debug.Log("Application did launch with remote notification.");

      ProccessNotification(_notification, true);
    }

    private void DidReceiveLocalNotificationEvent(CrossPlatformNotification _notification)
    {
      Debug.Log("Application received local notification.");

      // Receive events pass false: only onNotificationReceived fires.
      ProccessNotification(_notification, false);
    }

    private void DidReceiveRemoteNotificationEvent(CrossPlatformNotification _notification)
    {
      Debug.Log("Application received remote notification.");

      ProccessNotification(_notification, false);
    }

    private void DidFinishRegisterForRemoteNotificationEvent(string _deviceToken, string _error)
    {
      // An empty token counts as a failed registration, and the plugin's error is logged instead.
      if (string.IsNullOrEmpty(_deviceToken))
      {
        PridaVia.CLogger.LogErrorFormat("#gameserver#Request to register for remote notification finished. Error = {0}.", new object[] { _error.GetPrintableString() });
      }
      else
      {
        deviceIdToken = _deviceToken;
        PridaVia.CLogger.LogErrorFormat("#gameserver#new token is {0}", _deviceToken);
        // The token is stored before forwarding, so a later sign-in can resend it without
        // registering again.
        GameserverManager.RegisterForPush(_deviceToken);
      }

    }

    private void DisplayRegisteredNotificationTypes(NotificationType _notificationTypes)
    {
      // None returns early; otherwise each set flag among Badge, Sound and Alert is logged on its
      // own line.
      if (_notificationTypes == NotificationType.None)
      {
        Debug.Log("Registered for none of the notification types.");

        return;
      }

      Debug.Log("Registered for following notification types:");

      if ((_notificationTypes & NotificationType.Badge) == NotificationType.Badge)
      {
        Debug.Log("Badge");
      }

      if ((_notificationTypes & NotificationType.Sound) == NotificationType.Sound)
      {
        Debug.Log("Sound");
      }

      if ((_notificationTypes & NotificationType.Alert) == NotificationType.Alert)
      {
        Debug.Log("Alert");
      }
    }

    private void ProccessNotification(CrossPlatformNotification _notification, bool notificationClicked)
    {
      string title    = _notification.AlertBody;
      Debug.Log(JsonConvert.SerializeObject(_notification));

      string notifKey = _notification.GetNotificationID();

      // Custom data can also be set. However, data needs to be in the format as per platform, for e.g., iOS only supports string objects as userData.
      // Hence, typecast it after receiving it from event.
      var notificationData    = _notification.UserInfo;

      if (notificationActions != null)
      {
        // Every action whose key is present fires, so one notification can trigger several
        // actions; a null UserInfo triggers none.
        for (var i = 0; i < notificationActions.Length; i++)
        {
          NotificationAction current = notificationActions[i];
          if (_notification.UserInfo != null && _notification.UserInfo.Contains(current.respondForDictionaryKey))
          {
            // The user-info value is passed as its ToString, so {gameReminder: "7"} passes "7".
            current.onNotificationReceived.Invoke(_notification.UserInfo[current.respondForDictionaryKey].ToString());
            if (notificationClicked)
              current.onNotificationClicked.Invoke(_notification.UserInfo[current.respondForDictionaryKey].ToString());
          }
        }
      }
    }

    /// <summary>
    /// Schedules a local notification showAfterSeconds from the current local time; title goes only
    /// to Android's ContentTitle, while content is used as both the alert body and the Android
    /// ticker text.
    /// </summary>
    public string RegisterNotification(int showAfterSeconds, string title, string content, eNotificationRepeatInterval repeat = eNotificationRepeatInterval.NONE, Dictionary<string, string> userInfo = null)
    {
      // create iOS specific properties
      var iOSProperties = new CrossPlatformNotification.iOSSpecificProperties();

      iOSProperties.HasAction   = true;
      iOSProperties.AlertAction = "Play Game";

      // create Android specific properties
      var androidProperties = new CrossPlatformNotification.AndroidSpecificProperties();

      androidProperties.ContentTitle = title;
      androidProperties.TickerText   = content;
      androidProperties.LargeIcon    = "icon.png";

      // create notification
      var notification1 = new CrossPlatformNotification();

      notification1.AlertBody = content;
      notification1.FireDate = System.DateTime.Now.AddSeconds(showAfterSeconds);
      notification1.RepeatInterval = repeat;

      notification1.iOSProperties = iOSProperties;
      notification1.AndroidProperties = androidProperties;
      notification1.UserInfo = userInfo;

      // schedule notification
      ScheduleLocalNotification(notification1);
      // Returns the ID read back from the notification object after scheduling.
      return notification1.GetNotificationID();
    }

    public void SendNotification(string recipient, string content, string title = null)
    {
      // Sends through the server API to a recipient instead of scheduling anything on this device.
      API.SendNotification(recipient, content, title);
    }

    /// <summary>
    /// Builds, without scheduling, a notification with fixed texts, a sound name and empty user
    /// info that fires after _fireAfterSec seconds.
    /// </summary>
    private CrossPlatformNotification CreateNotification(long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
    {
      // custom userinfo data
      IDictionary _userData = new Dictionary<string, string>();

      // create iOS specific properties
      var iOSProperties = new CrossPlatformNotification.iOSSpecificProperties();

      iOSProperties.HasAction = true;
      iOSProperties.AlertAction = "alert action";

      // create Android specific properties
      var androidProperties = new CrossPlatformNotification.AndroidSpecificProperties();

      androidProperties.ContentTitle = "content title";
      androidProperties.TickerText = "ticker ticks over here";
      androidProperties.LargeIcon = "NativePlugins.png";

      // create notification
      var notification1 = new CrossPlatformNotification(); 

      notification1.AlertBody     = "alert body";
      notification1.FireDate      = System.DateTime.Now.AddSeconds(_fireAfterSec);
      notification1.RepeatInterval = _repeatInterval;
      notification1.SoundName     = "Notification.mp3";
      notification1.UserInfo      = _userData;
      notification1.iOSProperties = iOSProperties;
      notification1.AndroidProperties = androidProperties;

      return notification1;
    }
  }
}
