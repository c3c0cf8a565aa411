using UnityEngine;

namespace Host
{
    /// <summary>
    /// BoltPrefabs.GooberTotem: one block of a Totem Tower stack, 2 × 5 × 2 from its base up, a body that falls straight
    /// down onto the block below when that one is smashed (held upright, only y free). Its face (TotemFace) is the head's
    /// animator; NetworkedTotemBehaviour sets it from the attach token and leaves the smash effect when it goes.
    /// </summary>
    public static class TotemPrefab
    {
        public static GameObject Build()
        {
            var root = new GameObject("Goober Totem");
            root.SetActive(false);
            root.AddComponent<BoltEntity>();
            Rigidbody body = root.AddComponent<Rigidbody>();
            body.mass = 5f;
            body.constraints = RigidbodyConstraints.FreezeAll & ~RigidbodyConstraints.FreezePositionY;
            BoxCollider box = root.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, 2.5f, 0f);
            box.size = new Vector3(2f, 5f, 2f);
            root.AddComponent<TotemFace>().headAnimator = SceneParts.Child(root, "Head", new Vector3(0f, 3f, 1f)).AddComponent<Animator>();
            root.AddComponent<NetworkedTotemBehaviour>().vfxPrefab = GooberPrefab.Asset("Totem Smash VFX");
            return root;
        }
    }
}
