// Stand-in for UnityEngine.Time: clocks advanced by PlayerLoop.Step (simulated, so runs are repeatable).
namespace UnityEngine
{
    public static class Time
    {
        const float DefaultDelta = 1f / 30f;
        public static float deltaTime { get; private set; } = DefaultDelta;
        public static float unscaledDeltaTime { get; private set; } = DefaultDelta;
        static double s_Time, s_UnscaledTime;
        public static float time { get { return (float)s_Time; } }
        public static float unscaledTime { get { return (float)s_UnscaledTime; } }
        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
        public static double timeAsDouble { get { return s_Time; } }
        public static float fixedTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get; private set; }
        public static bool inFixedTimeStep { get; internal set; }
        static float s_TimeScale = 1f;
        static double s_LevelLoadTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * s_TimeScale;
            s_UnscaledTime += dt;
            s_Time += deltaTime;
        }
        internal static void AdvanceFixed() { fixedTime += fixedDeltaTime; }
        internal static void LevelLoaded() { s_LevelLoadTime = s_Time; }
        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = DefaultDelta;
            s_Time = s_UnscaledTime = s_LevelLoadTime = 0; fixedTime = 0f;
            frameCount = 0; s_TimeScale = 1f; fixedDeltaTime = 0.02f; maximumDeltaTime = 1f / 3f;
        }
    }
}
