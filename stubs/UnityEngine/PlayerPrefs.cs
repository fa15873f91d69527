// Stand-in for Unity's engine (UnityEngine): PlayerPrefs (kept in a text file) and QualitySettings (level kept in PlayerPrefs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    // One line per key: type letter (i, f, s), tab, escaped key, tab, escaped value.
    // The file is named by the setting PLAYERPREFS_FILE, else ~/.config/unity3d/StandIn/UnityFPS/playerprefs.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedPath;

        static Dictionary<string, object> Values
        {
            get { if (values == null) Reload(); return values; }
        }

        internal static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                if (!string.IsNullOrEmpty(path)) return path;
                string config = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                if (string.IsNullOrEmpty(config)) config = Path.Combine(Path.GetTempPath(), "unity-standin");
                return Path.Combine(config, "unity3d", "StandIn", "UnityFPS", "playerprefs");
            }
        }

        internal static void Reload()
        {
            values = new Dictionary<string, object>();
            string path = loadedPath = FilePath;
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[1]), v = Unescape(parts[2]);
                int i;
                float f;
                if (parts[0] == "i" && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) values[key] = i;
                else if (parts[0] == "f" && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) values[key] = f;
                else if (parts[0] == "s") values[key] = v;
            }
        }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Values.OrderBy(kv => kv.Key, StringComparer.Ordinal))
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            if (values == null) Reload();
            string path = loadedPath;
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
            File.Move(tmp, path, true);
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 >= s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Unity keeps changes in memory until Save or until the player quits; here every set
            // writes the whole file at once, and so do DeleteKey and DeleteAll.
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    // Unity's six default levels; the chosen level is kept in PlayerPrefs under "UnityGraphicsQuality", as Unity's player does.
    public static class QualitySettings
    {
        const string Key = "UnityGraphicsQuality";
        const int DefaultLevel = 3;
        static readonly string[] levelNames = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

        public static string[] names { get { return (string[])levelNames.Clone(); } }
        public static int GetQualityLevel() { return Mathf.Clamp(PlayerPrefs.GetInt(Key, DefaultLevel), 0, levelNames.Length - 1); }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            // Only the number is kept, and applyExpensiveChanges is ignored; Unity's
            // SetQualityLevel also switches to the rendering settings of that level.
            PlayerPrefs.SetInt(Key, Mathf.Clamp(index, 0, levelNames.Length - 1));
        }
    }
}
