// Stand-in for Unity's Input, Time and Screen: fed by the Player and the tests through internal calls; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine {
    public enum KeyCode { Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, BackQuote, Quote, DoubleQuote, Q, KeypadPlus, KeypadMinus }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public int fingerId;
        public Vector2 position;   // screen pixels, origin bottom-left
        public TouchPhase phase;
    }

    public static class Input {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static Touch[] _touches = new Touch[0];

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool anyKey { get { return down.Count > 0; } }
        public static Touch[] touches { get { return _touches; } }

        // GetKeyDown(key) is true during the next frame only.
        internal static void PressKey(KeyCode key) { down.Add(key); }

        // What touches returns from now on.
        internal static void SetTouches(params Touch[] t) { _touches = t; }

        internal static void EndFrame() { down.Clear(); }
    }

    public static class Time {
        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get { return unscaledDeltaTime * timeScale; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        internal static float unscaledDeltaTime { get { return 1 / 60f; } }
        internal static double time;   // scaled seconds since the start
    }

    internal static class Screen {
        internal static int width, height;   // pixels, from UNITY_SCREEN
    }
}
