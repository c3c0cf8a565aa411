using UnityEngine;

namespace Host
{
    /// <summary>
    /// The Arena's first-person goober: the legacy goober's root over GooberPrefab's goober with
    /// PhysicalCharacterControllerFPS (health, items, look controls) in place of its controller. No player type is its
    /// own and the Arena names the legacy goober's, so while the Arena is loaded this goober is registered under that
    /// type's Bolt prefab, and the legacy goober again once the Arena is gone (Swap).
    /// </summary>
    public static class ArenaGooberPrefab
    {
        private static GameObject template;
        private static GameObject legacy;

        public static GameObject Build()
        {
            return LegacyGooberPrefab.Build("Arena Goober", out PhysicalCharacterControllerFPS controller);
        }

        // Registers the Arena's goober for the scene's life; the component it puts on owner gives the legacy goober back.
        public static void Swap(GameObject owner)
        {
            if (template == null)
            {
                template = Build();
                legacy = LegacyGooberPrefab.Build();
            }
            BoltNetwork.RegisterPrefab(BoltPrefabs.Goober_Custom_Gravity, template);
            owner.AddComponent<LegacyGooberBack>();
        }

        private sealed class LegacyGooberBack : MonoBehaviour
        {
            private void OnDestroy()
            {
                BoltNetwork.RegisterPrefab(BoltPrefabs.Goober_Custom_Gravity, legacy);
            }
        }
    }
}
