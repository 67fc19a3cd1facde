// Stand-in for the Unity engine's Input: one touch (mirrored as the mouse) and key presses, set by the host
// (PressKey, PointerDown, PointerMove, PointerUp) and seen by the game from the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static bool pointerHeld, pointerWanted;
        static Vector2 pointer, wantedPointer;
        static Touch[] current = new Touch[0];

        public static void PressKey(KeyCode key) { pressed.Add(key); }

        public static void PointerDown(Vector2 position) { pointerWanted = true; wantedPointer = position; }

        public static void PointerMove(Vector2 position) { wantedPointer = position; }

        public static void PointerUp() { pointerWanted = false; }

        internal static void Reset()
        {
            pressed.Clear(); down.Clear(); held.Clear();
            pointerHeld = pointerWanted = false;
            current = new Touch[0];
        }

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            held.UnionWith(pressed);
            pressed.Clear();
            if (pointerWanted)
            {
                var phase = !pointerHeld ? TouchPhase.Began : wantedPointer.x != pointer.x || wantedPointer.y != pointer.y ? TouchPhase.Moved : TouchPhase.Stationary;
                var delta = pointerHeld ? new Vector2(wantedPointer.x - pointer.x, wantedPointer.y - pointer.y) : new Vector2(0f, 0f);
                current = new[] { new Touch { position = wantedPointer, deltaPosition = delta, phase = phase } };
                if (!pointerHeld) down.Add(KeyCode.Mouse0);
                held.Add(KeyCode.Mouse0);
            }
            else if (pointerHeld)
            {
                current = new[] { new Touch { position = pointer, phase = TouchPhase.Ended } };
                held.Remove(KeyCode.Mouse0);
            }
            else current = new Touch[0];
            pointerHeld = pointerWanted;
            pointer = wantedPointer;
        }

        /// <summary>A key press lasts one frame: it is released in the next one.</summary>
        internal static void EndFrame()
        {
            foreach (var key in down)
                if (key != KeyCode.Mouse0) held.Remove(key);
        }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        public static int touchCount { get { return current.Length; } }
        public static Touch GetTouch(int index) { return current[index]; }
        public static Touch[] touches { get { return (Touch[])current.Clone(); } }

        public static Vector3 mousePosition { get { return new Vector3(pointer.x, pointer.y, 0f); } }
        /// <summary>
        /// Only button 0 is tracked here, so GetMouseButton(1) and GetMouseButton(2) always give
        /// false, unlike Unity, where they report the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held.Contains(KeyCode.Mouse0); }
    }
}
