using UnityEngine;

namespace Host
{
    /// <summary>
    /// BoltPrefabs.Goober_Swimming (PlayerType.GooberSwimming): the goober of Swimming Race, built from GooberPrefab's
    /// parts (model, capsule, animator and its stand-in controller, look) with NetworkedGooberSwimmingController and no
    /// ragdoll. It floats (no gravity) and swims in the course's plane (its z held): the stick turns it and a stroke
    /// pushes it along the stick.
    /// </summary>
    public static class SwimmingGooberPrefab
    {
        public static GameObject Build()
        {
            GameObject root = GooberPrefab.Root("Goober Swimming", out Transform[] bones);
            Rigidbody body = root.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY
                | RigidbodyConstraints.FreezeRotationZ;
            GooberPrefab.Body(root, bones, out CapsuleCollider capsule, out Animator animator);
            root.AddComponent<BoltEntity>();

            NetworkedGooberSwimmingController swimmer = root.AddComponent<NetworkedGooberSwimmingController>();
            swimmer.swimRotationSpeedLerp = 8f;
            swimmer.swimPositionSpeedLerp = 8f;
            // A stroke: swimSpeed * swimForceScale * 0.03 = 45 units/s² along the stick for each step it is down.
            swimmer.swimSpeed = 10f;
            swimmer.swimForceScale = 150f;

            var parts = root.AddComponent<GooberAnimation>();
            parts.animator = animator;
            parts.capsule = capsule;
            return root;
        }
    }
}
