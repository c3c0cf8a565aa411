// Stand-in for UnityEngine.CharacterController (Unity engine): collides as an upright capsule around center.
namespace UnityEngine
{
    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        internal override Shape WorldShape() { return Shape.Capsule(transform, center, radius, height, 1); }
    }
}
