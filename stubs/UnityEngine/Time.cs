// Stand-in for the Unity engine (UnityEngine.Time): simulated clock; each EngineLoop.Frame advances it by a fixed step (scaled and unscaled).
namespace UnityEngine
{
    public static class Time
    {
        // Simulated clocks, kept in double so many small steps stay exact enough.
        internal static double TimeNow;        // scaled
        internal static double RealtimeNow;    // unscaled
        internal static double FixedTimeNow;
        internal static double LevelLoadTime;
        internal static bool InFixedUpdate;
        static double deltaNow;
        static double unscaledDeltaNow;
        static float scale = 1f;

        /// Length of one simulated frame in unscaled seconds (the host's frame step).
        public static float fixedStep = 1f / 60f;

        public static float time { get { return InFixedUpdate ? (float)FixedTimeNow : (float)TimeNow; } }
        public static float deltaTime { get { return InFixedUpdate ? fixedDeltaTime : (float)deltaNow; } }
        public static float unscaledTime { get { return (float)RealtimeNow; } }
        public static float unscaledDeltaTime { get { return (float)unscaledDeltaNow; } }
        public static float realtimeSinceStartup { get { return (float)RealtimeNow; } }
        public static float timeSinceLevelLoad { get { return (float)(TimeNow - LevelLoadTime); } }
        public static float fixedTime { get { return (float)FixedTimeNow; } }
        public static float smoothDeltaTime { get { return (float)deltaNow; } }
        public static int frameCount { get; internal set; }

        /// Physics step; by default equal to the frame step so FixedUpdate runs once per frame at timeScale 1.
        public static float fixedDeltaTime { get; set; } = 1f / 60f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaNow = fixedStep;
            deltaNow = fixedStep * (double)scale;
            RealtimeNow += unscaledDeltaNow;
            TimeNow += deltaNow;
        }

        internal static void Reset()
        {
            TimeNow = RealtimeNow = FixedTimeNow = LevelLoadTime = 0;
            deltaNow = unscaledDeltaNow = 0;
            scale = 1f;
            frameCount = 0;
            InFixedUpdate = false;
            fixedStep = 1f / 60f;
            fixedDeltaTime = 1f / 60f;
        }
    }
}
