// Stand-in for UnityEngine (Unity 4 engine): Input (keys the host presses for one frame; no touch screen).
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Input
    {
        static HashSet<KeyCode> s_next = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_prev = new HashSet<KeyCode>();

        internal static void Press(KeyCode key) => s_next.Add(key);

        internal static void BeginFrame()
        {
            (s_prev, s_down, s_next) = (s_down, s_next, s_prev);
            s_next.Clear();
        }

        internal static void Reset() { s_next.Clear(); s_down.Clear(); s_prev.Clear(); }

        public static bool GetKey(KeyCode key) => s_down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key) && !s_prev.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_prev.Contains(key) && !s_down.Contains(key);
        public static bool anyKey => s_down.Count > 0;
        /// <summary>
        /// Only Fire1, mapped to Mouse0, is known; any other name gives false, where Unity reads
        /// the Input Manager and throws for an undefined button.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => buttonName == "Fire1" && GetKeyDown(KeyCode.Mouse0);
        public static bool GetButtonUp(string buttonName) => buttonName == "Fire1" && GetKeyUp(KeyCode.Mouse0);
        /// <summary>
        /// The pointer stays at zero and no touches ever arrive, unlike Unity, which reports the
        /// real mouse and screen.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;
        public static Touch[] touches => new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    public partial struct Touch
    {
        public TouchPhase phase { get; internal set; }
        public Vector2 position { get; internal set; }
    }
}
