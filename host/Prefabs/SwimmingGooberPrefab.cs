using UnityEngine;

namespace Host
{
    /// <summary>
    /// BoltPrefabs.Goober_Swimming (PlayerType.GooberSwimming): the goober of Swimming Race with
    /// NetworkedGooberSwimmingController in place of the walking controller. It floats (no gravity) and swims in the
    /// course's plane (its z held): the stick turns it and a stroke pushes it along the stick.
    /// </summary>
    public static class SwimmingGooberPrefab
    {
        public static GameObject Build()
        {
            GameObject root = GooberPrefab.WithController<NetworkedGooberSwimmingController>("Goober Swimming");
            Rigidbody body = root.GetComponent<Rigidbody>();
            body.useGravity = false;
            body.constraints |= RigidbodyConstraints.FreezePositionZ;
            NetworkedGooberSwimmingController swimmer = root.GetComponent<NetworkedGooberSwimmingController>();
            swimmer.swimRotationSpeedLerp = 8f;
            swimmer.swimPositionSpeedLerp = 8f;
            // A stroke: swimSpeed * swimForceScale * 0.03 = 45 units/s² along the stick for each step it is down.
            swimmer.swimSpeed = 10f;
            swimmer.swimForceScale = 150f;
            return root;
        }
    }
}
