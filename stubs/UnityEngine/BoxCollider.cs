// Stand-in for UnityEngine.BoxCollider (Unity engine): a box of the given size around center, in the object's space.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Shape WorldShape() { return Shape.Box(transform, center, size); }
    }
}
