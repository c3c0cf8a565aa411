using UnityEngine;

namespace Host
{
    /// <summary>
    /// BoltPrefabs.Goober_Hammer (PlayerType.GooberTotem): the goober of Totem Tower, built from GooberPrefab's parts
    /// (model, capsule, animator and its stand-in controller, look) with NetworkedGooberTotemController, no ragdoll and a
    /// blank hammer in its right hand. It stands at its spawn; each jump press is a swing at its totem stack.
    /// </summary>
    public static class HammerGooberPrefab
    {
        public static GameObject Build()
        {
            GameObject root = GooberPrefab.Root("Goober Hammer", out Transform[] bones);
            SceneParts.Child(bones[14].gameObject, "Hammer", Vector3.zero);
            root.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY
                | RigidbodyConstraints.FreezeRotationZ;
            GooberPrefab.Body(root, bones, out CapsuleCollider capsule, out Animator animator);
            root.AddComponent<BoltEntity>();
            root.AddComponent<NetworkedGooberTotemController>();

            var parts = root.AddComponent<GooberAnimation>();
            parts.animator = animator;
            parts.capsule = capsule;
            return root;
        }
    }
}
