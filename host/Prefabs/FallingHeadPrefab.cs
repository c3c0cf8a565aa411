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
            SetSingleChildVisible faces = root.AddComponent<SetSingleChildVisible>();
            for (int i = 0; i < HeadAnimation.Faces; i++) faces.children.Add(SceneParts.Child(root, "Face " + i, Vector3.zero));
            faces.SetVisible(0);
            root.AddComponent<HeadAnimation>();
            return root;
        }

        private static GameObject Part(GameObject root, string name)
        {
            GameObject part = SceneParts.Child(root, name, Vector3.zero);
            part.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = name };
            return part;
        }
    }

    /// <summary>
    /// The head's animator controller, which Unity would run from the asset: "ChangeAnim" plays the face animation "Anim"
    /// (0..8), whose clip's animation event shows that face alone (SetSingleChildVisible.SetVisible).
    /// </summary>
    public sealed class HeadAnimation : MonoBehaviour
    {
        public const int Faces = 9;

        private void LateUpdate()
        {
            Animator animator = GetComponent<Head>().headAnimator;
            if (!animator.GetBool("ChangeAnim")) return;
            animator.ResetTrigger("ChangeAnim");
            animator.GetComponent<SetSingleChildVisible>().SetVisible(animator.GetInteger("Anim"));
        }
    }
}
