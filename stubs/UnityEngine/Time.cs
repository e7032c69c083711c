// Stand-in for the Unity engine's Time: a clock that the frame loop advances.
namespace UnityEngine
{
    /// <summary>
    /// A clock that moves only when the frame loop calls Advance, so realtimeSinceStartup here is
    /// the sum of those steps and stays fixed within a frame, unlike Unity, where it reads the real
    /// clock.
    /// </summary>
    public static class Time
    {
        static float _timeScale = 1f;
        internal static float levelLoadTime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get; private set; }
        public static int renderedFrameCount { get { return frameCount; } }
        public static float timeScale { get { return _timeScale; } set { _timeScale = value < 0 ? 0 : value; } }

        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            unscaledTime += seconds;
            deltaTime = System.Math.Min(seconds, maximumDeltaTime) * _timeScale;
            time += deltaTime;
            smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime * 0.8f + deltaTime * 0.2f;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = smoothDeltaTime = levelLoadTime = 0;
            frameCount = 0;
            _timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
