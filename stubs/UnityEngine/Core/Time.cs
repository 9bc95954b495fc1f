// Stand-in for the engine's Time: simulated game and real clocks advanced once per frame by the host.
namespace UnityEngine
{
    /// <summary>
    /// The host advances both clocks once per frame, and game time is scaled by timeScale.
    /// </summary>
    public static class Time
    {
        internal static double t, ut, levelStart, fixedAccum;

        public static float time => (float)t;
        public static float unscaledTime => (float)ut;
        /// <summary>
        /// This stub keeps it equal to unscaledTime, fixed within a frame, while Unity's real clock
        /// keeps counting.
        /// </summary>
        public static float realtimeSinceStartup => (float)ut;
        public static float timeSinceLevelLoad => (float)(t - levelStart);
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int captureFramerate { get; set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float frame)
        {
            frameCount++;
            unscaledDeltaTime = frame;
            ut += frame;
            deltaTime = (captureFramerate > 0 ? 1f / captureFramerate : frame) * timeScale;
            t += deltaTime;
        }

        // Runs the fixed steps this frame owes, with deltaTime reading the fixed step as in the engine.
        internal static void FixedSteps(System.Action step)
        {
            fixedAccum += deltaTime;
            float frameDelta = deltaTime;
            for (int n = 0; fixedAccum >= fixedDeltaTime && n < 10; n++)
            {
                fixedAccum -= fixedDeltaTime;
                deltaTime = fixedDeltaTime;
                step();
            }
            deltaTime = frameDelta;
        }

        internal static void Reset()
        {
            t = ut = levelStart = fixedAccum = 0;
            deltaTime = unscaledDeltaTime = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            captureFramerate = 0;
            frameCount = 0;
        }
    }
}
