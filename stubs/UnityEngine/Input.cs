// Stand-in for Unity's UnityEngine.Input and KeyCode: keyboard and mouse button state fed by Input.PressKey, the pointer placed by setting mousePosition (both stand-in only); no scroll wheel.
using System.Collections.Generic;

namespace UnityEngine {
    public static class Input {
        private static HashSet<KeyCode> queued = new HashSet<KeyCode>();
        private static HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> up = new HashSet<KeyCode>();

        /// <summary>
        /// Stand-in only: during the next EngineLoop.RunFrame the key is held (GetKey, GetKeyDown, anyKey);
        /// in the frame after it is released (GetKeyUp), unless pressed again.
        /// </summary>
        public static void PressKey(KeyCode key) {
            queued.Add(key);
        }

        // Called by EngineLoop.Reset.
        internal static void Reset() {
            mousePosition = Vector3.zero;
            queued.Clear();
            held.Clear();
            down.Clear();
            up.Clear();
        }

        // Called by EngineLoop at the start of each frame.
        internal static void BeginFrame() {
            up = new HashSet<KeyCode>(held);
            up.ExceptWith(queued);
            held = queued;
            down = new HashSet<KeyCode>(queued);
            queued = new HashSet<KeyCode>();
        }

        public static bool GetKey(KeyCode key) {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key) {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key) {
            return up.Contains(key);
        }

        public static bool anyKey {
            get { return held.Count > 0; }
        }

        /// <summary>There is no scroll wheel in this stand-in: always zero.</summary>
        public static Vector2 mouseScrollDelta {
            get { return Vector2.zero; }
        }

        /// <summary>Where the pointer is, in screen pixels; setting it is stand-in only (zero until set).</summary>
        public static Vector3 mousePosition { get; set; }
    }

    public enum KeyCode {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        LeftControl = 306,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }
}
