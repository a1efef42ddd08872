// Stand-in for UnityEngine's runtime services: Debug (standard output), Random, Application, Screen, Camera, PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType { Error, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType t, object message)
        {
            string s = message?.ToString() ?? "Null";
            string prefix = t == LogType.Log ? "" : t == LogType.Warning ? "Warning: " : t == LogType.Exception ? "Exception: " : "Error: ";
            Console.Out.WriteLine(prefix + s);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        // The exception and the frames of its stack outside the runtime's reflection plumbing.
        public static void LogException(Exception e) => Write(LogType.Exception, e.GetType().FullName + ": " + e.Message + "\n" +
            string.Join("\n", (e.StackTrace ?? "").Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains("InvokeStub_")).Select(l => l.TrimEnd())));
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
        /// <summary>
        /// System.Random's NextDouble stays below 1, so maxInclusive is never returned here. Unity
        /// can return the upper bound.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
        public static float value => (float)rng.NextDouble();
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string persistentPath = Path.Combine(Path.GetTempPath(), "persistent");
        public static string persistentDataPath { get => persistentPath; set { persistentPath = value; PlayerPrefs.Reload(); } }
        public static string version { get; set; } = "1.0";
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed portrait values here, unless a caller sets them. Unity reports the
        /// actual display.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 440f;
    }

    // Orthographic cameras map a world point to the screen by its offset from the camera in the camera's axes;
    // perspective ones divide by the depth along the view.
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;

        public static Camera main
        {
            get
            {
                foreach (var c in Object.FindObjectsByType<Camera>(FindObjectsSortMode.None)) if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        float UnitsToPixels(float depth) => orthographic ? Screen.height / (2f * orthographicSize)
            : Screen.height / (2f * MathF.Max(depth, 1e-4f) * MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2f));

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float k = UnitsToPixels(l.z);
            return new Vector3(Screen.width / 2f + l.x * k, Screen.height / 2f + l.y * k, l.z);
        }
    }

    // Kept in memory and written as one JSON file under Application.persistentDataPath; read again when that path changes.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Reload() { data = null; }
        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null && loadedFrom == FilePath) return data;
                loadedFrom = FilePath; data = new Dictionary<string, object>();
                if (File.Exists(loadedFrom))
                {
                    var raw = JsonConvert.DeserializeObject<Dictionary<string, Newtonsoft.Json.Linq.JToken>>(File.ReadAllText(loadedFrom));
                    foreach (var kv in raw)
                        data[kv.Key] = kv.Value.Type == Newtonsoft.Json.Linq.JTokenType.Integer ? kv.Value.ToObject<int>()
                            : kv.Value.Type == Newtonsoft.Json.Linq.JTokenType.Float ? kv.Value.ToObject<float>() : (object)kv.Value.ToObject<string>();
                }
                return data;
            }
        }
        static void Write()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }
        /// <summary>
        /// Every set writes the whole file at once here. Unity keeps changes in memory and writes
        /// them on Save or when the application quits.
        /// </summary>
        static void Set(string key, object v) { Data[key] = v; Write(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void Save() => Write();
    }
}
