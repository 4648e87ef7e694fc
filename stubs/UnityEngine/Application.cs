// Stand-in for UnityEngine (Unity engine): Time, Application, PlayerPrefs, Debug and logging.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>Every frame is 1/60 s of game time; there is no wall clock.</summary>
    public static class Time
    {
        internal const float FrameTime = 1f / 60f;
        internal const double Epsilon = 1e-6;

        public static float deltaTime
        {
            get { return FrameTime; }
        }

        /// <summary>Game time since Engine.Reset (waits, delayed Destroy): FrameCount frames of 1/60 s.</summary>
        internal static double now
        {
            get { return Engine.FrameCount * (double)FrameTime; }
        }
    }

    public enum SystemLanguage
    {
        English = 10,
        Japanese = 22,
        ChineseSimplified = 40,
        ChineseTraditional = 41
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public enum StackTraceLogType
    {
        None = 0,
        ScriptOnly = 1
    }

    public static class Application
    {
        private static string dataPathValue;

        /// <summary>UNITY_DATA_PATH, else the repo's Assets/ folder (searched upwards from the current directory, then from the program's folder).</summary>
        public static string dataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (!string.IsNullOrEmpty(env))
                {
                    return env;
                }
                if (dataPathValue == null)
                {
                    dataPathValue = FindAssets(Directory.GetCurrentDirectory()) ?? FindAssets(AppContext.BaseDirectory)
                        ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets");
                    dataPathValue = dataPathValue.Replace('\\', '/');
                }
                return dataPathValue;
            }
        }

        private static string FindAssets(string start)
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "Assets");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        /// <summary>UNITY_PERSISTENT_DATA_PATH, else a folder under the user's local application data.</summary>
        internal static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (!string.IsNullOrEmpty(env))
                {
                    return env;
                }
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", "SpiderSolitaire").Replace('\\', '/');
            }
        }

        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType)
        {
        }
    }

    /// <summary>Kept in playerprefs.txt under persistentDataPath: one "key TAB type TAB value" line each.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, KeyValuePair<string, string>> values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); }
        }

        private static Dictionary<string, KeyValuePair<string, string>> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, KeyValuePair<string, string>>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length == 3)
                            {
                                values[Unescape(parts[0])] = new KeyValuePair<string, string>(parts[1], Unescape(parts[2]));
                            }
                        }
                    }
                }
                return values;
            }
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    i++;
                    sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i]);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        private static bool TryGet(string key, string type, out string value)
        {
            if (Values.TryGetValue(key, out KeyValuePair<string, string> entry) && entry.Key == type)
            {
                value = entry.Value;
                return true;
            }
            value = null;
            return false;
        }

        public static int GetInt(string key, int defaultValue)
        {
            return TryGet(key, "int", out string value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = new KeyValuePair<string, string>("int", value.ToString(CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return TryGet(key, "float", out string value) ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = new KeyValuePair<string, string>("float", value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var sb = new StringBuilder();
            foreach (var pair in Values)
            {
                sb.Append(Escape(pair.Key)).Append('\t').Append(pair.Value.Key).Append('\t').Append(Escape(pair.Value.Value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
        }

        internal static void Reset()
        {
            values = null;
        }
    }

    /// <summary>Prints to the console; warnings and errors get a prefix.</summary>
    public static class Debug
    {
        private static readonly Logger logger = new Logger();

        public static Logger unityLogger
        {
            get { return logger; }
        }

        internal static void Write(LogType logType, object message)
        {
            string prefix = logType == LogType.Warning ? "Warning: " : logType == LogType.Log ? string.Empty : "Error: ";
            Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        internal static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }
    }

    public sealed class Logger
    {
        internal Logger()
        {
        }

        public void LogFormat(LogType logType, string format, params object[] args)
        {
            Debug.Write(logType, string.Format(format, args));
        }
    }
}
