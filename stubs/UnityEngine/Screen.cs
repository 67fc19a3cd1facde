// Stand-in for the Unity engine's Screen: the phone's screen, its size and density set by the host.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static float dpi { get; set; } = 420f;

        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

        public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate = 0)
        {
            width = w;
            height = h;
        }
    }
}
