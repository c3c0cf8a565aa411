using UnityEngine;

namespace Host
{
    /// <summary>
    /// The falling head (BoltPrefabs.Networked_Falling_Head_Hazard): a ball that drops from where the server makes it,
    /// sized by its token and coloured for the seat that dropped it (Collectable, SetHeadColor on its Head: the head and
    /// its two eyelids), whose ProcessCollision ("Ragdoll") tells the game manager what it hit.
    /// </summary>
    public static class FallingHeadPrefab
    {
        public static GameObject Build()
        {
            var root = new GameObject("Falling Head");
            root.SetActive(false);
            root.AddComponent<BoltEntity>();
            root.AddComponent<Rigidbody>().mass = 2f;
            root.AddComponent<SphereCollider>().radius = 0.5f;
            root.AddComponent<ProcessCollision>().id = "Ragdoll";
            root.AddComponent<Collectable>();
            Head head = root.AddComponent<Head>();
            head.head = Part(root, "Head Mesh");
            head.leftEyelid = Part(root, "Left Eyelid");
            head.rightEyelid = Part(root, "Right Eyelid");
            head.headAnimator = root.AddComponent<Animator>();
            root.AddComponent<SetHeadColor>();
            return root;
        }

        private static GameObject Part(GameObject root, string name)
        {
            GameObject part = SceneParts.Child(root, name, Vector3.zero);
            part.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = name };
            return part;
        }
    }
}
