using UnityEngine;

namespace Host
{
    /// <summary>
    /// BoltPrefabs.Goober_Car_Twisted_System (PlayerType.GooberTwistedSystemCar): Twisted System's car, a box body on
    /// the ground (turning held, as the car steers by force alone) with a blank shell, driven by TwistedSystemCarBehaviour.
    /// </summary>
    public static class TwistedSystemCarPrefab
    {
        public static GameObject Build()
        {
            var root = new GameObject("Goober Car Twisted System");
            root.SetActive(false);
            root.tag = "Player";
            root.layer = LayerMask.NameToLayer("CharacterPhysics");
            root.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY
                | RigidbodyConstraints.FreezeRotationZ;
            BoxCollider body = root.AddComponent<BoxCollider>();
            body.center = new Vector3(0f, 0.6f, 0f);
            body.size = new Vector3(1.6f, 1.2f, 2.6f);
            SceneParts.Child(root, "Shell", new Vector3(0f, 0.6f, 0f)).AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Car Shell" };
            root.AddComponent<BoltEntity>();
            root.AddComponent<TwistedSystemCarBehaviour>();
            return root;
        }
    }
}
