// Stand-in for the Unity engine: Time, Debug, Application, PlayerPrefs, Screen and the script attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance(float dt) { deltaTime = dt; time += dt; frameCount++; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace); }
        static void Write(LogType type, object message, string stack = "")
        {
            string text = message == null ? "Null" : message.ToString();
            // Log-level messages reach the console only when UNITY_VERBOSE is 1, while Unity
            // writes every message to its log.
            if (type != LogType.Log || Application.Verbose) Console.Error.WriteLine("[" + type + "] " + text + (type == LogType.Exception ? "\n" + stack : ""));
            Application.Raise(text, stack ?? "", type);
        }
    }

    public enum RuntimePlatform { LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static bool Verbose = Environment.GetEnvironmentVariable("UNITY_VERBOSE") == "1";
        static string _persistent = Path.Combine(Path.GetTempPath(), "unity-persistent");

        /// Folder holding Resources/ (set by the player or a test; the build output by default).
        public static string dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(_persistent); return _persistent; }
            set { _persistent = value; PlayerPrefs.Reload(); }
        }
        /// <summary>
        /// Always LinuxPlayer, whereas Unity reports the platform it runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void Quit() { Engine.QuitRequested = true; }
        internal static void Raise(string text, string stack, LogType type)
        {
            LogCallback callback = logMessageReceived;
            if (callback != null) callback(text, stack, type);
        }
    }

    /// Values kept in a file under Application.persistentDataPath, one "key=value" a line.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        internal static void Reload() { _values = null; }
        static Dictionary<string, string> Values()
        {
            if (_values != null) return _values;
            _values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    int i = line.IndexOf('=');
                    if (i > 0) _values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                }
            return _values;
        }
        /// <summary>
        /// Every set rewrites the file at once, while Unity keeps changes in memory until Save or
        /// quit.
        /// </summary>
        static void Set(string key, string value) { Values()[key] = value; Save(); }
        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in Values()) lines.Add(Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value));
            File.WriteAllLines(FilePath, lines);
        }
        public static string GetString(string key, string defaultValue) { string v; return Values().TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue) { string v; return Values().TryGetValue(key, out v) && int.TryParse(v, out int r) ? r : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1920 by 1080, not the real screen size Unity reports.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// Min and max are dropped; Unity's attribute keeps them as fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }
}
