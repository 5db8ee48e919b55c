// Stand-in for the Unity engine: Input. The host sets touches, mouse and keys for the next frame
// (SetTouches, SetMouse, PressKey, SetAxis are the stand-in's own host API); as on a phone, the first
// touch also drives the mouse.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public partial struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122, Mouse0 = 323, Mouse1 = 324 }

    public static partial class Input
    {
        static Touch[] s_Touches = new Touch[0], s_Next;
        static Vector3 s_Mouse, s_NextMouse;
        static bool s_MouseHeld, s_MouseDown, s_MouseUp, s_NextMouseHeld;
        static bool s_HostMouse;
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_NextDown = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>(), s_NextAxes = new Dictionary<string, float>();

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static Vector3 mousePosition { get { return s_Mouse; } }
        /// <summary>
        /// Only the left button (0) is modelled. Buttons 1 and 2 always read false here, unlike
        /// Unity.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_MouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static float GetAxis(string axisName)
        {
            float v;
            // An axis with no value this frame reads 0 here, whereas Unity throws an
            // ArgumentException for an axis name that is not set up.
            return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        // ---- host API (the stand-in's own) ----
        /// <summary>The touches of the next frame (only that frame).</summary>
        public static void SetTouches(params Touch[] touches) { s_Next = touches; }
        /// <summary>The mouse of the next frame and after.</summary>
        public static void SetMouse(Vector3 position, bool held) { s_NextMouse = position; s_NextMouseHeld = held; s_HostMouse = true; }
        /// <summary>A key pressed in the next frame.</summary>
        public static void PressKey(KeyCode key) { s_NextDown.Add(key); }

        internal static void BeginFrame()
        {
            s_Touches = s_Next ?? new Touch[0];
            s_Next = null;
            s_Down.Clear();
            s_Down.UnionWith(s_NextDown);
            s_NextDown.Clear();
            s_Axes.Clear();
            bool held = s_MouseHeld;
            if (s_Touches.Length > 0)
            {
                Touch t = s_Touches[0];
                s_Mouse = t.position;
                s_MouseHeld = t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
                s_Axes["Mouse X"] = t.deltaPosition.x * 0.1f;
                s_Axes["Mouse Y"] = t.deltaPosition.y * 0.1f;
            }
            else if (s_HostMouse)
            {
                s_Axes["Mouse X"] = (s_NextMouse.x - s_Mouse.x) * 0.1f;
                s_Axes["Mouse Y"] = (s_NextMouse.y - s_Mouse.y) * 0.1f;
                s_Mouse = s_NextMouse;
                s_MouseHeld = s_NextMouseHeld;
            }
            else s_MouseHeld = false;
            foreach (KeyValuePair<string, float> kv in s_NextAxes) s_Axes[kv.Key] = kv.Value;
            s_NextAxes.Clear();
            s_MouseDown = s_MouseHeld && !held;
            s_MouseUp = !s_MouseHeld && held;
        }

        internal static void ResetState()
        {
            s_Touches = new Touch[0]; s_Next = null; s_Mouse = s_NextMouse = Vector3.zero;
            s_MouseHeld = s_MouseDown = s_MouseUp = s_NextMouseHeld = s_HostMouse = false;
            s_Down.Clear(); s_NextDown.Clear(); s_Axes.Clear(); s_NextAxes.Clear();
        }
    }
}
