// Stand-in for the Unity engine: Input, fed by the player's typed input (keys, pointer position, no touches).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        static readonly Queue<KeyCode> _queued = new Queue<KeyCode>();
        static KeyCode _down, _up;
        public static Vector3 mousePosition;
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { return new Touch(); }

        /// A typed key goes down in the next frame and up in the frame after.
        public static void PressKey(KeyCode key) { _queued.Enqueue(key); }
        internal static void BeginFrame()
        {
            _up = _down;
            _down = _queued.Count > 0 ? _queued.Dequeue() : KeyCode.None;
        }
        public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && _down == key; }
        public static bool GetKeyUp(KeyCode key) { return key != KeyCode.None && _up == key; }
    }
}
