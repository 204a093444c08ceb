// Stand-in for the Unity engine: Time, Input and KeyCode, advanced by the frame loop.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        private static float frameDeltaTime, frameUnscaledDeltaTime;
        internal static bool inFixedStep;

        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDeltaTime;
        public static float unscaledDeltaTime => frameUnscaledDeltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// This stays the frame's time even inside a fixed step, while Unity returns Time.fixedTime
        /// when it is read from FixedUpdate.
        /// </summary>
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float frameTime)
        {
            frameUnscaledDeltaTime = frameTime;
            frameDeltaTime = frameTime * timeScale;
            time += frameDeltaTime;
            unscaledTime += frameTime;
            frameCount++;
        }

        internal static void Reset()
        {
            frameDeltaTime = frameUnscaledDeltaTime = 0f;
            inFixedStep = false;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            time = unscaledTime = 0f;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
    }

    public static class Input
    {
        // What the host holds now, and what the current frame saw.
        internal static bool mouseHeld;
        internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        private static bool mouse, mouseDown;
        private static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();

        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => 0;

        /// <summary>
        /// Only button 0 is ever reported, driven by the host's mouse, while Unity also reports
        /// buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouse;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !lastKeys.Contains(key);

        internal static void BeginFrame()
        {
            mouseDown = mouseHeld && !mouse;
            mouse = mouseHeld;
            lastKeys = keys;
            keys = new HashSet<KeyCode>(keysHeld);
        }

        internal static void Reset()
        {
            mouseHeld = mouse = mouseDown = false;
            keysHeld.Clear();
            keys.Clear();
            lastKeys.Clear();
            simulateMouseWithTouches = true;
            mousePosition = Vector3.zero;
        }
    }
}
