// Stand-in for Unity's UnityEngine.Time: a simulated clock that Engine.Step advances 1/60 s a frame.
namespace UnityEngine
{
    public static class Time
    {
        const float FrameSeconds = 1f / 60f;
        static float scale = 1f, fixedDelta = 0.02f;
        internal static bool inFixedStep;

        public static float time { get; private set; }
        public static float deltaTime => inFixedStep ? fixedDelta : scaledDelta;
        static float scaledDelta;
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get => fixedDelta; set => fixedDelta = value; }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameSeconds;
            scaledDelta = FrameSeconds * scale;
            unscaledTime += FrameSeconds;
            realtimeSinceStartup += FrameSeconds;
            time += scaledDelta;
            // One fixed step per frame: after 60 frames fixedTime is 1.2 and time 1.0; Unity runs
            // as many fixed steps as keep pace with time.
            fixedTime += fixedDelta * scale;
        }

        internal static void Reset()
        {
            time = unscaledTime = realtimeSinceStartup = fixedTime = 0f;
            scaledDelta = unscaledDeltaTime = 0f;
            frameCount = 0;
            scale = 1f;
            fixedDelta = 0.02f;
            inFixedStep = false;
        }
    }
}
