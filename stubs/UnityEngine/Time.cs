// Stand-in for the Unity engine (not rebuilt): Time, advanced by Host.Frame().
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time, s_unscaledTime, s_fixedTime;
        internal static float s_deltaTime, s_frameDelta, s_unscaledDeltaTime, s_timeScale = 1f;
        /// <summary>
        /// Unity exposes the frame count as the public Time.frameCount; this stub keeps it only in
        /// an internal field, with no public getter.
        /// </summary>
        internal static int s_frameCount;

        public static float time { get { return (float)s_time; } }
        public static float deltaTime { get { return s_deltaTime; } }
        public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
        public static float unscaledTime { get { return (float)s_unscaledTime; } }
        public static float timeScale { get { return s_timeScale; } set { s_timeScale = value < 0f ? 0f : value; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void ResetAll()
        {
            s_time = s_unscaledTime = s_fixedTime = 0;
            s_deltaTime = s_frameDelta = s_unscaledDeltaTime = 0f;
            s_timeScale = 1f; fixedDeltaTime = 0.02f; s_frameCount = 0;
        }
    }
}
