// Stand-in for UnityEngine (Unity 4 engine): Application, Screen, Handheld and Debug.
using System;
using System.IO;

namespace UnityEngine
{
    public static partial class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static SystemLanguage systemLanguage => Host.SystemLanguage;
        public static string persistentDataPath => Directory.CreateDirectory(Host.PersistentDataPath).FullName;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Loads the level at the end of the frame: the scene's objects not kept by DontDestroyOnLoad are destroyed, then Host.LevelLoaded runs.</summary>
        public static void LoadLevel(string name) => Engine.s_pendingLevel = name;

        public static void OpenURL(string url)
        {
            Host.LastOpenedUrl = url;
            Host.RaiseUrlOpened(url);
        }

        public static void Quit() => PlayerPrefs.Save();
    }

    public static partial class Screen
    {
        public static int width { get; } = 1136;
        public static int height { get; } = 640;
    }

    public static partial class Handheld
    {
        // The activity indicator is drawn by the device; nothing to draw here.
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    public static partial class Debug
    {
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);

        static void Write(string level, object message)
        {
            var w = Host.LogWriter;
            if (w == null) return;
            lock (w) w.WriteLine(level + (message ?? "Null"));
        }
    }
}
