// Stand-in for UnityEngine.CapsuleCollider (Unity engine): a capsule around center along the local axis direction (0 x, 1 y, 2 z).
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override Shape WorldShape() { return Shape.Capsule(transform, center, radius, height, direction); }
    }
}
