// Stand-in for VoxelBusters Cross Platform Native Plugins' notification service: it records registrations and scheduled
// local notifications (see NotificationTestHooks) and raises no event by itself.
using System;
using System.Collections;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

    public enum eNotificationRepeatInterval { NONE, MINUTE, HOUR, DAY, WEEK, MONTH, YEAR }

    public class CrossPlatformNotification
    {
        public class iOSSpecificProperties
        {
            public string AlertAction { get; set; }
            public bool HasAction { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
            public string LargeIcon { get; set; }
        }

        string notificationID;

        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public IDictionary UserInfo { get; set; }
        public string SoundName { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }

        /// <summary>The id given when the notification was scheduled; null before that.</summary>
        public string GetNotificationID() { return notificationID; }

        internal void SetNotificationID(string id) { notificationID = id; }
    }

    public class NotificationService
    {
        public delegate void RegisterForRemoteNotificationCompletion(string _deviceToken, string _error);

        public delegate void ReceivedNotificationResponse(CrossPlatformNotification _notification);

        public static event RegisterForRemoteNotificationCompletion DidFinishRegisterForRemoteNotificationEvent;
        public static event ReceivedNotificationResponse DidLaunchWithLocalNotificationEvent;
#pragma warning disable CS0414 // subscribed to by the game, but nothing here raises them
        public static event ReceivedNotificationResponse DidLaunchWithRemoteNotificationEvent;
        public static event ReceivedNotificationResponse DidReceiveLocalNotificationEvent;
        public static event ReceivedNotificationResponse DidReceiveRemoteNotificationEvent;
#pragma warning restore CS0414

        internal readonly List<CrossPlatformNotification> scheduled = new List<CrossPlatformNotification>();
        internal NotificationType registeredTypes;
        internal bool remoteRegistrationRequested;
        int lastID;

        public void RegisterNotificationTypes(NotificationType _notificationTypes) { registeredTypes = _notificationTypes; }

        /// <summary>
        /// Gives back exactly the types last passed to RegisterNotificationTypes, and None before
        /// any call. On a device the user can refuse or turn off notification types in the system
        /// settings, but nothing in this stub can narrow them.
        /// </summary>
        public NotificationType EnabledNotificationTypes() { return registeredTypes; }

        /// <summary>Recorded only: the device has no push service here, so no token ever arrives.</summary>
        public void RegisterForRemoteNotifications() { remoteRegistrationRequested = true; }

        public void UnregisterForRemoteNotifications() { remoteRegistrationRequested = false; }

        public string ScheduleLocalNotification(CrossPlatformNotification _notification)
        {
            if (_notification == null) return null;
            var id = "local-notification-" + (++lastID);
            _notification.SetNotificationID(id);
            scheduled.Add(_notification);
            return id;
        }

        public void CancelLocalNotification(string _notificationID)
        {
            scheduled.RemoveAll(n => n.GetNotificationID() == _notificationID);
        }

        public void CancelAllLocalNotification() { scheduled.Clear(); }

        /// <summary>Removes delivered notifications from the tray; none is ever delivered here, and scheduled ones stay.</summary>
        public void ClearNotifications() { }

        internal static void RaiseDidFinishRegister(string token, string error) { var h = DidFinishRegisterForRemoteNotificationEvent; if (h != null) h(token, error); }
        internal static void RaiseDidLaunchWithLocal(CrossPlatformNotification n) { var h = DidLaunchWithLocalNotificationEvent; if (h != null) h(n); }

        internal static void ClearEvents()
        {
            DidFinishRegisterForRemoteNotificationEvent = null;
            DidLaunchWithLocalNotificationEvent = DidLaunchWithRemoteNotificationEvent = null;
            DidReceiveLocalNotificationEvent = DidReceiveRemoteNotificationEvent = null;
        }
    }

    /// <summary>What the game asked of the notification service, and the events only a test may raise.</summary>
    public static class NotificationTestHooks
    {
        /// <summary>Local notifications scheduled and not cancelled, in order.</summary>
        public static IReadOnlyList<CrossPlatformNotification> ScheduledNotifications
        {
            get { return NPBinding.NotificationService.scheduled.AsReadOnly(); }
        }

        public static bool RemoteRegistrationRequested { get { return NPBinding.NotificationService.remoteRegistrationRequested; } }

        public static void RaiseDidFinishRegisterForRemoteNotification(string deviceToken, string error) { NotificationService.RaiseDidFinishRegister(deviceToken, error); }
        public static void RaiseDidLaunchWithLocalNotification(CrossPlatformNotification n) { NotificationService.RaiseDidLaunchWithLocal(n); }

        /// <summary>Back to the start: nothing scheduled or registered, no event handlers.</summary>
        public static void Reset()
        {
            NPBinding.ResetNotificationService();
            NotificationService.ClearEvents();
        }
    }
}
