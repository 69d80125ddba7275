// Stand-in for the Unity engine: Time (a fixed 1/30 s frame step, scaled and unscaled clocks).
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 30f;

        private static float s_Time;
        private static float s_UnscaledTime;
        private static float s_TimeScale = 1f;
        private static float s_FixedDeltaTime = 0.02f;
        internal static float s_FixedTime;
        internal static float s_FixedAccumulator;
        internal static bool s_InFixedStep;
        internal static int s_FrameCount;

        public static float time
        {
            get { return s_InFixedStep ? s_FixedTime : s_Time; }
        }

        public static float deltaTime
        {
            get { return s_InFixedStep ? s_FixedDeltaTime : FrameStep * s_TimeScale; }
        }

        public static float unscaledTime
        {
            get { return s_UnscaledTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return FrameStep; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static float realtimeSinceStartup
        {
            // Here this equals the per-frame unscaled clock and stands still within a frame,
            // whereas in Unity it reads real time and moves on even mid-frame.
            get { return s_UnscaledTime; }
        }

        internal static void Advance()
        {
            s_FrameCount++;
            s_UnscaledTime += FrameStep;
            s_Time += FrameStep * s_TimeScale;
            s_FixedAccumulator += FrameStep * s_TimeScale;
        }

        internal static void Reset()
        {
            s_Time = 0f;
            s_UnscaledTime = 0f;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
            s_FixedTime = 0f;
            s_FixedAccumulator = 0f;
            s_InFixedStep = false;
            s_FrameCount = 0;
        }
    }
}
