// Stand-in for the Unity engine's Time, Debug, Application, PlayerPrefs (in memory), Screen, Input, Resources and Assertions.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;
        internal static double unscaledD;
        internal static double realtimeD;
        internal static double fixedTimeD;
        internal static double levelLoadD;
        internal static bool inFixedStep;
        private static float delta;
        private static float unscaledDelta;
        private static float scale = 1f;

        public static float deltaTime => inFixedStep ? fixedDeltaTime : delta;
        public static float unscaledDeltaTime => unscaledDelta;
        public static float time => inFixedStep ? (float)fixedTimeD : (float)timeD;
        public static float unscaledTime => (float)unscaledD;
        public static float realtimeSinceStartup => (float)realtimeD;
        public static float fixedTime => (float)fixedTimeD;
        public static float timeSinceLevelLoad => (float)(timeD - levelLoadD);
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = Math.Max(0f, value); }
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDelta = dt;
            delta = dt * scale;
            timeD += delta;
            unscaledD += dt;
            realtimeD += dt;
        }

        internal static void Reset()
        {
            timeD = unscaledD = realtimeD = fixedTimeD = levelLoadD = 0;
            delta = unscaledDelta = 0f;
            scale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            inFixedStep = false;
        }
    }

    public static class Debug
    {
        public static bool Quiet { get; set; }

        private static void Write(string prefix, object message)
        {
            if (!Quiet)
            {
                Console.Out.WriteLine(prefix + (message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture)));
            }
        }

        public static void Log(object message) => Write("", message);

        /// <summary>
        /// context is ignored in this stub. In Unity it names the object that the console entry
        /// points to when clicked.
        /// </summary>
        public static void Log(object message, Object context) => Write("", message);

        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogWarning(object message, Object context) => Write("Warning: ", message);

        public static void LogError(object message) => Write("Error: ", message);

        public static void LogError(object message, Object context) => Write("Error: ", message);

        public static void LogException(Exception exception) => Write("Exception: ", exception);

        public static void LogException(Exception exception, Object context) => Write("Exception: ", exception);

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write("Assertion failed", "");
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write("Assertion failed: ", message);
            }
        }

    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        PS4 = 25,
        XboxOne = 27,
        Switch = 32,
        PS5 = 38
    }

    public static class Application
    {
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>
        /// These are fixed values in this stub: isPlaying always gives true and isEditor always
        /// false, while Unity reports whether play mode is running and whether the code runs inside
        /// the editor.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static bool QuitRequested { get; private set; }

        public static void OpenURL(string url) => OpenedUrls.Add(url);

        public static void Quit() => QuitRequested = true;

        /// <summary>
        /// Quit only sets QuitRequested and leaves the process running, and the exit code is
        /// ignored, while Unity's Quit shuts down a built player.
        /// </summary>
        public static void Quit(int exitCode) => QuitRequested = true;

        internal static void Reset()
        {
            OpenedUrls.Clear();
            QuitRequested = false;
            platform = RuntimePlatform.WindowsPlayer;
            targetFrameRate = -1;
        }
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) => values[key] = value;

        public static void SetFloat(string key, float value) => values[key] = value;

        public static void SetString(string key, string value) => values[key] = value ?? "";

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static float GetFloat(string key) => GetFloat(key, 0f);

        public static float GetFloat(string key, float defaultValue) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static bool HasKey(string key) => values.ContainsKey(key);

        public static void DeleteKey(string key) => values.Remove(key);

        public static void DeleteAll() => values.Clear();

        /// <summary>
        /// Empty body: prefs live only in the dictionary, so nothing reaches disk, while Unity's
        /// Save writes modified prefs to disk.
        /// </summary>
        public static void Save()
        {
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are settable here with fixed defaults, while in Unity width and height are
        /// read-only and report the current window or screen size.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
        }
    }

    // The legacy input class: the scripts only declare a field of it.
    public class Input
    {
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        public static void Register(string path, Object obj) => registered[path] = obj;

        public static Object Load(string path) => Load(path, typeof(Object));

        /// <summary>
        /// Only objects passed to Register can be found here, while Unity loads assets from
        /// Resources folders by path.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            return registered.TryGetValue(path, out Object o) && o && systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        internal static void Clear() => registered.Clear();
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        private static void Fail(string message)
        {
            Debug.LogError("Assertion failed. " + message);
        }

        public static void IsTrue(bool condition) => IsTrue(condition, "");

        public static void IsTrue(bool condition, string message)
        {
            if (!condition)
            {
                Fail(message);
            }
        }

        public static void IsNotNull(object value) => IsNotNull(value, "");

        public static void IsNotNull(object value, string message) => IsTrue(value is Object o ? (bool)o : value != null, message);

    }
}
