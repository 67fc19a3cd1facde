// Stand-in for VoxelBusters Cross Platform Native Plugins: the binding that hands out the notification and game services.
namespace VoxelBusters.NativePlugins
{
    public static class NPBinding
    {
        static NotificationService notificationService = new NotificationService();
        static GameServices gameServices = new GameServices();

        public static NotificationService NotificationService { get { return notificationService; } }

        public static GameServices GameServices { get { return gameServices; } }

        internal static void ResetNotificationService() { notificationService = new NotificationService(); }

        internal static void ResetGameServices() { gameServices = new GameServices(); }
    }
}
