// Stand-in for the Unity engine: Debug (to standard output), Application (persistentDataPath is
// GAME_DATA_DIR; OpenURL prints), Screen, Cursor, Time (1/30 s a frame), Mathf and Random.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message ?? "Null");
        public static void LogWarning(object message) => Console.Out.WriteLine("WARNING: " + message);
        public static void LogError(object message) => Console.Out.WriteLine("ERROR: " + message);
        public static void LogException(Exception exception) => Console.Out.WriteLine("EXCEPTION: " + exception);
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".jalnenia");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL: " + url);
    }

    public static class Screen
    {
        /// <summary>
        /// The width and height are fixed here, whereas Unity reports the real window or screen
        /// size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum CursorLockMode { None = 0, Locked = 1 }

    public static class Cursor
    {
        /// <summary>
        /// This stub only stores the lock state; Unity locks and hides the cursor when it is set to
        /// Locked.
        /// </summary>
        public static CursorLockMode lockState { get; set; }
    }

    public static class Time
    {
        internal const int FramesPerSecond = 30;
        private const double Step = 1.0 / FramesPerSecond;
        internal static double now, unscaledNow;

        public static float timeScale { get; set; } = 1f;
        public static float unscaledDeltaTime => (float)Step;
        public static float deltaTime => (float)(Step * timeScale);
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            now += Step * timeScale;
            unscaledNow += Step;
        }
        internal static void Reset()
        {
            now = unscaledNow = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
    }

    public static class Random
    {
        private static readonly System.Random rng = new System.Random();

        /// <summary>An int in [min, max); min when the range is empty.</summary>
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
        public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);
    }
}
