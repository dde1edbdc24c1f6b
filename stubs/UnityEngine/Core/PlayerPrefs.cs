// Stand-in for UnityEngine (Unity 4 engine): PlayerPrefs, kept in PlayerPrefs.json under the persistent data path.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class PlayerPrefs
    {
        static Dictionary<string, object> s_prefs;

        /// <summary>
        /// Values live in a JSON file, each tagged i, f or s with its text, not in the platform
        /// store Unity uses.
        /// </summary>
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (s_prefs != null) return s_prefs;
                s_prefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)))
                        s_prefs[kv.Key] = kv.Value[0] == "i" ? int.Parse(kv.Value[1], CultureInfo.InvariantCulture)
                            : kv.Value[0] == "f" ? float.Parse(kv.Value[1], CultureInfo.InvariantCulture) : (object)kv.Value[1];
                return s_prefs;
            }
        }

        internal static void Reset() => s_prefs = null;

        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void SetFloat(string key, float value) => Prefs[key] = value;
        public static void SetString(string key, string value) => Prefs[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) => Prefs.Remove(key);

        /// <summary>
        /// Changes reach the file only through this call, and only once the prefs have been read;
        /// Unity also writes them when the application quits.
        /// </summary>
        public static void Save()
        {
            if (s_prefs == null) return;
            var data = new Dictionary<string, string[]>();
            foreach (var kv in s_prefs)
                data[kv.Key] = kv.Value switch
                {
                    int i => new[] { "i", i.ToString(CultureInfo.InvariantCulture) },
                    float f => new[] { "f", f.ToString("R", CultureInfo.InvariantCulture) },
                    _ => new[] { "s", (string)kv.Value },
                };
            File.WriteAllText(FilePath, JsonSerializer.Serialize(data));
        }
    }
}
