// Stand-in for Unity Analytics: it keeps the player id it is given and sends nothing.
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static string userId { get; private set; }

        public static void SetUserId(string id) { userId = id; }
    }
}
