// Stand-in for UnityEngine.Collision and ContactPoint (Unity engine): what OnCollisionEnter/Stay/Exit receive about the other collider.
namespace UnityEngine
{
    public class Collision
    {
        private readonly Rigidbody otherBody;

        internal Collision(Collider collider, Rigidbody body, ContactPoint[] contacts)
        {
            this.collider = collider;
            otherBody = body;
            this.contacts = contacts;
        }

        public Collider collider { get; }
        // The other body's object when it has a Rigidbody, else the other collider's.
        public GameObject gameObject { get { return otherBody ? otherBody.gameObject : collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
        public ContactPoint[] contacts { get; }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal)
        {
            this.point = point;
            this.normal = normal;
        }

        public Vector3 point { get; }
        // Points from the other collider towards the one receiving the message.
        public Vector3 normal { get; }
    }
}
