using UnityEngine;

namespace Host
{
    /// <summary>
    /// BoltPrefabs.Goober_Eating (PlayerType.GooberEating): the goober of Food Race, built from GooberPrefab's parts (model,
    /// capsule, animator and its stand-in controller, look) with NetworkedGooberEatingController and no ragdoll. It stays
    /// at its seat at the table; beside its animator EatingAnimationCallbacks takes the food when the eating clip's
    /// PickupItem event fires, and the game holds it at the point in front of its mouth.
    /// </summary>
    public static class EatingGooberPrefab
    {
        public static GameObject Build()
        {
            GameObject root = GooberPrefab.Root("Goober Eating", out Transform[] bones);
            root.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY
                | RigidbodyConstraints.FreezeRotationZ;
            GooberPrefab.Body(root, bones, out CapsuleCollider capsule, out Animator animator);
            root.AddComponent<BoltEntity>();
            root.AddComponent<NetworkedGooberEatingController>();
            root.AddComponent<EatingAnimationCallbacks>().objectHoldPosition = SceneParts.Child(root, "Hold", new Vector3(0f, 1.6f, 0.7f)).transform;

            var parts = root.AddComponent<GooberAnimation>();
            parts.animator = animator;
            parts.capsule = capsule;
            return root;
        }
    }
}
