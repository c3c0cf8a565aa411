// Stand-in for UnityEngine.QualitySettings (Unity engine): quality level and vsync; nothing is rendered, so they change nothing.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
    }
}
