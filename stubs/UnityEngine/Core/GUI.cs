// Stand-in for UnityEngine (Unity 4 engine): immediate-mode GUI; draws nothing, records each frame's labels and buttons.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class GUI
    {
        static List<string> s_building = new List<string>();
        internal static List<string> s_lastFrame = new List<string>();
        internal static string s_tap;

        /// <summary>
        /// Draws nothing, and returns true only when the host's pending tap names this text, not on
        /// a real click.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            s_building.Add("button: " + text);
            if (s_tap == null || s_tap != text) return false;
            s_tap = null;
            return true;
        }

        public static void Label(Rect position, string text) => s_building.Add("label: " + text);

        internal static void BeginFrame() => s_building = new List<string>();

        internal static void EndFrame()
        {
            s_lastFrame = s_building;
            s_tap = null;
        }

        internal static void Reset()
        {
            s_building = new List<string>();
            s_lastFrame = new List<string>();
            s_tap = null;
        }
    }
}
