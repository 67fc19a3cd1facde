// Stand-in for the Unity engine's immediate-mode GUI: nothing is drawn, so no button is ever pressed.
namespace UnityEngine
{
    public static class GUI
    {
        public static void Label(Rect position, string text) { }

        public static bool Button(Rect position, string text) { return false; }

        public static string TextArea(Rect position, string text) { return text; }
    }
}
