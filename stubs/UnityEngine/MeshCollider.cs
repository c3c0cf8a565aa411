// Stand-in for UnityEngine.MeshCollider (Unity engine): no meshes here, so it collides as the unit box of the object's space (a scaled cube).
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        internal override Shape WorldShape() { return Shape.Box(transform, Vector3.zero, Vector3.one); }
    }
}
