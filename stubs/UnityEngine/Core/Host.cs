// Stand-in for UnityEngine (Unity 4 engine): Host, the player's side of the engine (frame stepping, settings, input, screen reading).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>Folders searched, in order, by Resources.Load.</summary>
        public static List<string> ResourcesFolders { get; } = new List<string>();
        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
        public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>Where Debug writes (null: nowhere).</summary>
        public static TextWriter LogWriter { get; set; } = Console.Error;
        public static string LastOpenedUrl { get; internal set; }
        /// <summary>Raised by Application.OpenURL with the address the device would open.</summary>
        public static event Action<string> UrlOpened;
        internal static void RaiseUrlOpened(string url) => UrlOpened?.Invoke(url);

        /// <summary>Raised by Application.LoadLevel at the end of the frame, after the old scene is destroyed and loadedLevelName set.</summary>
        public static event Action<string> LevelLoaded;
        internal static void RaiseLevelLoaded(string level) => LevelLoaded?.Invoke(level);

        /// <summary>Runs one frame of deltaSeconds (real seconds; Time scales them by timeScale).</summary>
        public static void Step(float deltaSeconds) => Engine.Frame(deltaSeconds);

        /// <summary>Root objects of the scene (active or not), in creation order.</summary>
        public static GameObject[] RootObjects() => Engine.SceneObjects(true).FindAll(g => (object)g.transform.m_parent == null).ToArray();

        /// <summary>The labels and buttons ("label: x", "button: y") that OnGUI drew in the last frame.</summary>
        public static IReadOnlyList<string> GuiLines => GUI.s_lastFrame;
        /// <summary>The next frame's GUI.Button with this caption returns true.</summary>
        public static void TapGui(string caption) => GUI.s_tap = caption;
        /// <summary>The key is down during the next frame (e.g. KeyCode.Escape for the Android back key).</summary>
        public static void KeyDown(KeyCode key) => Input.Press(key);
        /// <summary>Waits for the pending WWW requests; false if some are still running after the timeout.</summary>
        public static bool WaitForRequests(int millisecondsTimeout) => WWW.WaitAll(millisecondsTimeout);

        /// <summary>Destroys every object and clears the engine's static state; folders, paths, language and screen size stay.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            GUI.Reset();
            PlayerPrefs.Reset();
            Views.Reset();
            WWW.Reset();
            Application.loadedLevelName = "";
            LastOpenedUrl = null;
        }
    }
}
