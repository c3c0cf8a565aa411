// Stand-in for UnityEngine.SphereCollider (Unity engine): a sphere around center; the object's largest scale axis scales the radius.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Shape WorldShape()
        {
            Vector3 s = Shape.Abs(transform.lossyScale), c = transform.TransformPoint(center);
            return Shape.Segment(c, c, radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)));
        }
    }
}
