// Stand-in for Unity's Application, Debug and PlayerPrefs, with the settings read from environment variables; not Unity's code.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
    public enum RuntimePlatform { IPhonePlayer, Android }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public enum LogType { Error, Log, Exception }

    public static class Application {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback logCallback;
        internal static string wwwBase;   // UNITY_WWW_BASE; null = offline

        public static RuntimePlatform platform { get; private set; }
        public static string persistentDataPath { get; private set; }

        public static NetworkReachability internetReachability {
            // Only whether UNITY_WWW_BASE is set decides this. No network is probed, unlike Unity,
            // which reports the device's actual connection.
            get { return wwwBase == null ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static void RegisterLogCallback(LogCallback handler) {
            logCallback = handler;
        }

        public static void OpenURL(string url) {
            // Only prints the address. Unity opens it in the browser or in the app that handles
            // it.
            System.Console.Out.WriteLine("OpenURL " + url);
        }

        internal static void ReadSettings() {
            string home = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
            persistentDataPath = Setting("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(home, ".submarine-runner");
            Directory.CreateDirectory(persistentDataPath);
            platform = System.Enum.Parse<RuntimePlatform>(Setting("UNITY_PLATFORM") ?? "Android");
            wwwBase = Setting("UNITY_WWW_BASE");
            string[] size = (Setting("UNITY_SCREEN") ?? "1024x768").Split('x');
            Screen.width = int.Parse(size[0]);
            Screen.height = int.Parse(size[1]);
        }

        static string Setting(string name) {
            string v = System.Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? null : v;
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Write(LogType.Log, message == null ? "Null" : message.ToString(), "");
        }

        public static void LogError(object message) {
            Write(LogType.Error, message == null ? "Null" : message.ToString(), "");
        }

        internal static void LogException(System.Exception e) {
            Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace);
        }

        // Prints the line (errors and exceptions marked) and hands it to the registered callback.
        internal static void Write(LogType type, string condition, string stackTrace) {
            if (type == LogType.Log) {
                System.Console.Out.WriteLine(condition);
            } else {
                System.Console.Out.WriteLine(type + ": " + condition + (stackTrace == "" ? "" : "\n" + stackTrace));
            }
            if (Application.logCallback != null) {
                Application.logCallback(condition, stackTrace, type);
            }
        }
    }

    // Kept in playerprefs.json under persistentDataPath, written on every change.
    public static class PlayerPrefs {
        class Store {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store cache;

        static string FileName { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Store Prefs {
            get {
                if (cache == null) {
                    cache = File.Exists(FileName) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FileName)) : new Store();
                }
                return cache;
            }
        }

        static void Set<T>(Dictionary<string, T> into, string key, T value) {
            Prefs.ints.Remove(key);
            Prefs.floats.Remove(key);
            Prefs.strings.Remove(key);
            into[key] = value;
            // Every set writes the whole file at once. Unity keeps changes in memory until Save is
            // called or the application quits.
            Save();
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Prefs.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Set(Prefs.ints, key, value); }
        public static float GetFloat(string key) { return GetFloat(key, 0); }
        public static float GetFloat(string key, float defaultValue) { return Prefs.floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static void SetFloat(string key, float value) { Set(Prefs.floats, key, value); }
        public static string GetString(string key) { return Prefs.strings.TryGetValue(key, out string v) ? v : ""; }
        public static void SetString(string key, string value) { Set(Prefs.strings, key, value); }

        public static bool HasKey(string key) {
            return Prefs.ints.ContainsKey(key) || Prefs.floats.ContainsKey(key) || Prefs.strings.ContainsKey(key);
        }

        public static void Save() {
            File.WriteAllText(FileName, JsonSerializer.Serialize(Prefs));
        }
    }
}
