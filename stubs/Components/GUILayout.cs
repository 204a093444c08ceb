// Stand-in for the Unity engine: GUILayout (immediate-mode GUI; it remembers what the last frame showed).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUILayout
    {
        // For StandIn.Driver: the texts that the latest frame's OnGUI showed, and a button text
        // whose next Button call returns true once.
        internal static readonly List<string> StandInShown = new List<string>();
        internal static string StandInPendingClick;
        private static int s_Frame = -1;

        static GUILayout()
        {
            StandIn.Driver.ResetHooks += () =>
            {
                StandInShown.Clear();
                StandInPendingClick = null;
                s_Frame = -1;
            };
        }

        public static void Label(string text)
        {
            Show(text);
        }

        public static bool Button(string text)
        {
            Show(text);
            if (text != StandInPendingClick) return false;
            StandInPendingClick = null;
            return true;
        }

        public static void BeginHorizontal() { }

        public static void EndHorizontal() { }

        private static void Show(string text)
        {
            if (s_Frame != Time.frameCount)
            {
                s_Frame = Time.frameCount;
                StandInShown.Clear();
            }
            StandInShown.Add(text);
        }
    }
}
