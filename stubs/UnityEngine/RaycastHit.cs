// Stand-in for UnityEngine.RaycastHit (Unity engine): where Physics.Raycast hit, and what.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider ? collider.body : null; } }
        // The Rigidbody's transform when the collider has one, else the collider's.
        public Transform transform
        {
            get
            {
                if (!collider) return null;
                Rigidbody rb = collider.body;
                return rb ? rb.transform : collider.transform;
            }
        }
    }
}
