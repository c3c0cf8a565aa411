// Stand-in for UnityEngine.Time (Unity engine): the frame clock that PlayerLoop.RunFrame advances.
namespace UnityEngine
{
    public static class Time
    {
        // Scaled by timeScale; inside FixedUpdate and the physics step it is fixedDeltaTime, as in Unity.
        public static float deltaTime { get; internal set; }
        // The frame's real seconds, whatever timeScale is.
        public static float unscaledDeltaTime { get; internal set; }
        // Scaled seconds since the start; inside a fixed step it is that step's time.
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        // Scales deltaTime and how many fixed steps a frame runs.
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }
}
