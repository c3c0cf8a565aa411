using UnityEngine;

namespace Host
{
    /// <summary>
    /// Fingerguns' two Bolt prefabs. BoltPrefabs.Goober_Fingerguns (PlayerType.GooberFingerguns): the goober that stands
    /// at its spawn and shoots, built from GooberPrefab's parts (model, capsule, animator and its stand-in controller,
    /// look) with NetworkedGooberFingergunsController and no ragdoll; its shots and their flashes leave from its right
    /// hand. BoltPrefabs.FingergunsCrosshair: a blank mark in its seat's colour that the goober's stick moves over the
    /// target wall (FingergunsCrosshairsBehaviour).
    /// </summary>
    public static class FingergunsPrefab
    {
        public static GameObject Build()
        {
            GameObject root = GooberPrefab.Root("Goober Fingerguns", out Transform[] bones);
            root.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY
                | RigidbodyConstraints.FreezeRotationZ;
            GooberPrefab.Body(root, bones, out CapsuleCollider capsule, out Animator animator);
            root.AddComponent<BoltEntity>();

            NetworkedGooberFingergunsController goober = root.AddComponent<NetworkedGooberFingergunsController>();
            goober.muzzleFlashSpawn = bones[14];
            goober.muzzleFlashPrefab = GooberPrefab.Asset("Muzzle Flash");
            // The crosshair moves crosshairsSpeed a Bolt frame at full stick: 15 units a second at 50 frames a second.
            goober.crosshairsSpeed = 0.3f;

            var parts = root.AddComponent<GooberAnimation>();
            parts.animator = animator;
            parts.capsule = capsule;
            return root;
        }

        public static GameObject BuildCrosshair()
        {
            var root = new GameObject("Fingerguns Crosshair");
            root.SetActive(false);
            root.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Crosshair" };
            root.AddComponent<BoltEntity>();
            root.AddComponent<FingergunsCrosshairsBehaviour>();
            return root;
        }
    }
}
