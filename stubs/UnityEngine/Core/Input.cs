// Stand-in for UnityEngine.Input: touches, mouse and keys set by the host or a test; down/up frames computed by the loop.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float pressure { get; set; }
        public float radius { get; set; }

        // Stand-in only: a touch of one finger at a screen position.
        public Touch(int fingerId, Vector2 position, TouchPhase phase, Vector2 deltaPosition = default(Vector2), int tapCount = 1)
        {
            this.fingerId = fingerId; this.position = position; rawPosition = position; this.phase = phase;
            this.deltaPosition = deltaPosition; this.tapCount = tapCount; deltaTime = Time.unscaledDeltaTime;
            type = TouchType.Direct; pressure = 1f; radius = 0f;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Menu = 319
    }

    public static class Input
    {
        static readonly List<Touch> s_Touches = new List<Touch>();
        static bool s_TouchesFresh, s_MouseFromTouch;
        static Vector3 s_MousePosition;
        static readonly bool[] s_MouseWanted = new bool[3], s_MouseNow = new bool[3], s_MouseBefore = new bool[3];
        static readonly HashSet<KeyCode> s_KeysWanted = new HashSet<KeyCode>(), s_KeysNow = new HashSet<KeyCode>(), s_KeysBefore = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && s_MouseNow[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && s_MouseNow[button] && !s_MouseBefore[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && !s_MouseNow[button] && s_MouseBefore[button]; }
        public static bool GetKeyDown(KeyCode key) { return s_KeysNow.Contains(key) && !s_KeysBefore.Contains(key); }

        // ---- stand-in only: the host or a test sets the input ----
        // The touches of the coming frame. After that frame Began/Moved turn Stationary and Ended/Canceled go away,
        // unless SetTouches is called again. With simulateMouseWithTouches the first touch also drives mouse button 0.
        public static void SetTouches(params Touch[] touches)
        {
            s_Touches.Clear();
            if (touches != null) s_Touches.AddRange(touches);
            s_TouchesFresh = true;
            if (simulateMouseWithTouches && s_Touches.Count > 0)
            {
                Touch t = s_Touches[0];
                s_MousePosition = t.position;
                s_MouseWanted[0] = t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
                s_MouseFromTouch = true;
            }
            else if (s_MouseFromTouch) { s_MouseWanted[0] = false; s_MouseFromTouch = false; }
        }
        // Mouse position and button state from the coming frame on (down/up frames follow from the change).
        public static void SetMouse(Vector3 position, bool down, int button = 0)
        {
            s_MousePosition = position;
            s_MouseFromTouch = false;
            if (button >= 0 && button < 3) s_MouseWanted[button] = down;
        }

        // A key held down from the coming frame on, or let go (down/up frames follow from the change).
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) s_KeysWanted.Add(key); else s_KeysWanted.Remove(key);
        }

        internal static void NextFrame()
        {
            if (!s_TouchesFresh)
            {
                for (int i = s_Touches.Count - 1; i >= 0; i--)
                {
                    Touch t = s_Touches[i];
                    if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { s_Touches.RemoveAt(i); continue; }
                    t.phase = TouchPhase.Stationary;
                    t.deltaPosition = Vector2.zero;
                    s_Touches[i] = t;
                }
            }
            s_TouchesFresh = false;
            for (int b = 0; b < 3; b++) { s_MouseBefore[b] = s_MouseNow[b]; s_MouseNow[b] = s_MouseWanted[b]; }
            s_KeysBefore.Clear(); s_KeysBefore.UnionWith(s_KeysNow);
            s_KeysNow.Clear(); s_KeysNow.UnionWith(s_KeysWanted);
        }

        internal static void Reset()
        {
            s_Touches.Clear(); s_TouchesFresh = s_MouseFromTouch = false; s_MousePosition = Vector3.zero;
            for (int b = 0; b < 3; b++) s_MouseWanted[b] = s_MouseNow[b] = s_MouseBefore[b] = false;
            s_KeysWanted.Clear(); s_KeysNow.Clear(); s_KeysBefore.Clear();
            multiTouchEnabled = true; simulateMouseWithTouches = true;
        }
    }
}
