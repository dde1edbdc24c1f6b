// Stand-in for UnityEngine (Unity 4 engine): Time, advanced by each Host.Step.
namespace UnityEngine
{
    public static partial class Time
    {
        static float s_delta;

        public static float time { get; private set; }
        public static float deltaTime => Engine.s_inFixed ? fixedDeltaTime : s_delta;
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // realtimeSinceStartup only grows by the step passed to Advance, unlike Unity, where
            // it follows the wall clock.
            realtimeSinceStartup += dt;
            s_delta = System.Math.Min(dt, maximumDeltaTime) * timeScale;
            time += s_delta;
        }

        internal static void Reset()
        {
            time = s_delta = unscaledDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 1f / 3f;
        }
    }
}
