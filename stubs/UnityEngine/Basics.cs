// Stand-in for Unity's Time, Debug, Random, Application, SystemInfo, PlayerPrefs, Resources,
// TextAsset and the serialization attribute the game uses.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            // Unity reads the real clock for this, but here it grows only by each dt passed to
            // Advance, so it follows simulated frames.
            realtimeSinceStartup += dt;
            frameCount++;
        }
    }

    public static class Debug
    {
        internal static readonly List<string> errors = new List<string>();

        static void Write(string level, object message)
        {
            Console.WriteLine(level + message);
        }

        static void Error(string message)
        {
            errors.Add(message);
            Write("[Error] ", message);
        }

        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message + " (" + context + ")"); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("[Warning] ", message); }
        public static void LogWarning(object message, Object context) { Write("[Warning] ", message + " (" + context + ")"); }
        public static void LogWarningFormat(string format, params object[] args) { Write("[Warning] ", string.Format(format, args)); }
        public static void LogError(object message) { Error(Convert.ToString(message)); }
        public static void LogError(object message, Object context) { Error(message + " (" + context + ")"); }
        public static void LogErrorFormat(string format, params object[] args) { Error(string.Format(format, args)); }
        public static void LogException(Exception exception) { Error(exception.ToString()); }
    }

    public static class Random
    {
        internal static System.Random generator = new System.Random();

        public static int Range(int min, int max)
        {
            return max > min ? generator.Next(min, max) : min;
        }

        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so max itself never comes back, whereas Unity's float
            // Range can return max.
            return min + (float)generator.NextDouble() * (max - min);
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), angle = Range(0f, 2f * (float)Math.PI), r = (float)Math.Sqrt(1f - z * z);
                return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * (float)Math.Pow(generator.NextDouble(), 1.0 / 3.0); }
        }
    }

    public static class Handheld
    {
        /// <summary>
        /// Does nothing here; Unity vibrates the device.
        /// </summary>
        public static void Vibrate() { }
    }

    public enum ThreadPriority { Low, BelowNormal, Normal, High }

    public static class Application
    {
        internal static string persistentDataFolder = Path.Combine(AppContext.BaseDirectory, "PersistentData");

        public static string persistentDataPath { get { Directory.CreateDirectory(persistentDataFolder); return persistentDataFolder; } }
        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.BelowNormal;

        public static void Quit() { Runtime.Quit(); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                var hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName));
                return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
            }
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Only ints are stored here, whereas Unity's PlayerPrefs also keeps floats and strings;
        /// values sit in memory and reach a tab-separated text file under persistentDataPath only
        /// when Save is called.
        /// </summary>
        static Dictionary<string, int> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, int> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, int>();
                if (File.Exists(FilePath))
                {
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var parts = line.Split('\t');
                        values[parts[0]] = int.Parse(parts[1]);
                    }
                }
                return values;
            }
        }

        internal static void Unload() { values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Values) lines.Add(pair.Key + "\t" + pair.Value);
            File.WriteAllLines(FilePath, lines);
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset(byte[] data) { this.data = data; }

        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
    }

    public static class Resources
    {
        internal static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static readonly Dictionary<string, Action<GameObject>> prefabBuilders = new Dictionary<string, Action<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(Sprite))
            {
                // Any path gives a new, empty Sprite named after its last part, where Unity gives
                // null for a path with no asset.
                return (T)(Object)new Sprite { name = Path.GetFileName(path) };
            }
            if (typeof(T) == typeof(GameObject))
            {
                GameObject prefab;
                Action<GameObject> build;
                if (!prefabs.TryGetValue(path, out prefab) && prefabBuilders.TryGetValue(path, out build))
                {
                    prefabs[path] = prefab = Runtime.BuildAsset(Path.GetFileName(path), build);
                }
                return (T)(Object)prefab;
            }
            if (typeof(T) == typeof(TextAsset))
            {
                var dir = Path.GetDirectoryName(Path.Combine(root, path));
                if (!Directory.Exists(dir)) return null;
                foreach (var file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                {
                    return (T)(Object)new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                }
            }
            return null;
        }

        public static void UnloadAsset(Object assetToUnload) { }

        /// <summary>
        /// Does nothing here and returns void, where Unity frees unreferenced assets and returns an
        /// AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
