using UnityEngine;

namespace Host
{
    /// <summary>
    /// BoltPrefabs.Goober_Thinking (PlayerType.GooberThinking): Roll Call's seated goober, built from GooberPrefab's
    /// parts (model, capsule, animator, look) with NetworkedGooberThinkingController and no ragdoll. It stays where it
    /// spawns: its owner changes its pose and face at random, jump shows or hides its guess, and the pickup and punch
    /// buttons step the guess up and down.
    /// </summary>
    public static class ThinkingGooberPrefab
    {
        public static GameObject Build()
        {
            GameObject root = GooberPrefab.Root("Goober Thinking", out Transform[] bones);
            root.AddComponent<Rigidbody>().isKinematic = true;
            GooberPrefab.Body(root, bones, out _, out _);
            root.AddComponent<BoltEntity>();
            root.AddComponent<NetworkedGooberThinkingController>();
            return root;
        }
    }
}
