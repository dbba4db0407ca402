// Stand-in for the engine's UnityEngine.Time: frame time advanced by Engine.Step, never by the wall clock.
namespace UnityEngine
{
    /// <summary>
    /// Time of the current frame. Each frame lasts 1 / Application.targetFrameRate seconds of real time.
    /// </summary>
    public static class Time
    {
        /// <summary>Seconds of the last frame, times timeScale.</summary>
        public static float deltaTime => Engine.deltaTime;

        /// <summary>Scaled seconds since the start.</summary>
        public static float time => (float)Engine.time;

        /// <summary>Unscaled seconds since the start.</summary>
        public static float realtimeSinceStartup => (float)Engine.unscaledTime;

        public static int frameCount => Engine.frameCount;

        public static float fixedDeltaTime => 0.02f;

        /// <summary>0 freezes scaled time (and WaitForSeconds).</summary>
        public static float timeScale { get => Engine.timeScale; set => Engine.timeScale = value; }
    }
}
