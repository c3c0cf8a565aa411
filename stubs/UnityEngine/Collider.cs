// Stand-in for UnityEngine.Collider (Unity engine): the base of the shapes Physics tests for overlaps and rays, in world space.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The world-axis-aligned box around the shape.
        public Bounds bounds
        {
            get
            {
                Shape s = WorldShape();
                return new Bounds((s.min + s.max) * 0.5f, s.max - s.min);
            }
        }

        // The Rigidbody this collider moves with: on its object or the nearest parent.
        internal Rigidbody body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb) return rb;
                }
                return null;
            }
        }

        internal bool live { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }

        internal virtual Shape WorldShape() { return Shape.Segment(transform.position, transform.position, 0f); }
    }

    // A collider's shape in world space: an oriented box, or a segment swept by a radius (a sphere when both ends meet).
    internal struct Shape
    {
        internal bool isBox;
        internal Vector3 p0, p1;
        internal float radius;
        internal Vector3 center, half;
        internal Quaternion rotation;
        internal Vector3 min, max;

        internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }

        internal static Shape Box(Transform t, Vector3 localCenter, Vector3 size)
        {
            Quaternion r = t.rotation;
            Vector3 half = Abs(Vector3.Scale(size * 0.5f, t.lossyScale));
            Vector3 ext = Abs(r * Vector3.right) * half.x + Abs(r * Vector3.up) * half.y + Abs(r * Vector3.forward) * half.z;
            Vector3 c = t.TransformPoint(localCenter);
            return new Shape { isBox = true, center = c, half = half, rotation = r, min = c - ext, max = c + ext };
        }

        // A capsule along the local axis (0 x, 1 y, 2 z); height includes both caps.
        internal static Shape Capsule(Transform t, Vector3 localCenter, float radius, float height, int direction)
        {
            Vector3 s = Abs(t.lossyScale), axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float r = radius * (direction == 0 ? Mathf.Max(s.y, s.z) : direction == 2 ? Mathf.Max(s.x, s.y) : Mathf.Max(s.x, s.z));
            float halfLine = Mathf.Max(0f, height * s[direction] * 0.5f - r);
            Vector3 c = t.TransformPoint(localCenter), a = (t.rotation * axis) * halfLine;
            return Segment(c - a, c + a, r);
        }

        internal static Shape Segment(Vector3 p0, Vector3 p1, float radius)
        {
            Vector3 r = new Vector3(radius, radius, radius);
            var lo = new Vector3(Mathf.Min(p0.x, p1.x), Mathf.Min(p0.y, p1.y), Mathf.Min(p0.z, p1.z));
            var hi = new Vector3(Mathf.Max(p0.x, p1.x), Mathf.Max(p0.y, p1.y), Mathf.Max(p0.z, p1.z));
            return new Shape { p0 = p0, p1 = p1, radius = radius, min = lo - r, max = hi + r };
        }
    }
}
