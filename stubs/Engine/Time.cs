// Stand-in for the Unity engine: Time. Each frame advances a fixed 1/30 s (scaled by timeScale).
namespace UnityEngine
{
    public static class Time
    {
        internal const int FramesPerSecond = 30;
        private const double Step = 1.0 / FramesPerSecond;
        private static double now, unscaledNow, levelLoad;

        public static float timeScale { get; set; } = 1f;
        public static float unscaledDeltaTime => (float)Step;
        public static float deltaTime => (float)(Step * timeScale);
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float time => (float)now;
        public static double timeAsDouble => now;
        public static float unscaledTime => (float)unscaledNow;
        public static double unscaledTimeAsDouble => unscaledNow;
        public static float fixedTime => (float)now;
        public static float realtimeSinceStartup => (float)unscaledNow;
        public static double realtimeSinceStartupAsDouble => unscaledNow;
        public static float timeSinceLevelLoad => (float)(now - levelLoad);
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            now += Step * timeScale;
            unscaledNow += Step;
        }
        internal static void LevelLoaded() => levelLoad = now;
        internal static void Reset()
        {
            now = unscaledNow = levelLoad = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
