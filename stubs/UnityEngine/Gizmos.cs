// Stand-in for UnityEngine.Gizmos (Unity engine): editor scene-view drawing; there is no scene view, so nothing is drawn.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }

        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
