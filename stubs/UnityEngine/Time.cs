// Stand-in for UnityEngine.Time: 60 frames a second of game time, scaled by timeScale; a fixed step of
// 0.02 s. StandIn.Host advances it.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameTime = 1f / 60f;
        internal static bool inFixedStep;
        static float scaledDelta;

        public static float timeScale { get; set; } = 1f;
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        internal static float levelLoadTime;
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; internal set; }

        public static float deltaTime { get => inFixedStep ? fixedDeltaTime : scaledDelta; internal set => scaledDelta = value; }
        public static float unscaledDeltaTime { get; internal set; }
    }
}
