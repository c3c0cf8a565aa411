using UnityEngine;

namespace Host
{
    /// <summary>
    /// Paperboy's two Bolt prefabs. BoltPrefabs.Goober_Paperboy (PlayerType.GooberPaperboy): the goober riding down the
    /// street, built from GooberPrefab's parts (model, capsule, animator and its stand-in controller, look) with
    /// NetworkedGooberPaperboyController and no ragdoll; its body is kinematic, as the manager carries it along with its
    /// spawn. Papers leave from its hands, and the "AI Target Left/Right" triggers reach out to both sides of the street
    /// ahead of it, each with an Owner (its seat), so the AI throws when a doorstep comes into reach. BoltPrefabs.
    /// Paperboy_Package: the paper, which flies at the ConstantVelocity its thrower gives it until it touches something.
    /// </summary>
    public static class PaperboyPrefab
    {
        public static GameObject Build()
        {
            GameObject root = GooberPrefab.Root("Goober Paperboy", out Transform[] bones);
            Target(root, "AI Target Left", -1f);
            Target(root, "AI Target Right", 1f);
            root.AddComponent<Rigidbody>().isKinematic = true;
            CharacterModel look = GooberPrefab.Body(root, bones, out CapsuleCollider capsule, out Animator animator);
            root.AddComponent<BoltEntity>();

            NetworkedGooberPaperboyController paperboy = root.AddComponent<NetworkedGooberPaperboyController>();
            paperboy.model = look;
            paperboy.leftHand = bones[10];
            paperboy.rightHand = bones[14];

            var parts = root.AddComponent<GooberAnimation>();
            parts.animator = animator;
            parts.capsule = capsule;
            return root;
        }

        // A trigger from the goober out to the houses on one side (side -1 left, 1 right), a few metres ahead: the paper
        // leaves 0.2 s into the swing and drifts on at the manager's backSpeed, so it meets the doorstep that this touches.
        private static void Target(GameObject root, string name, float side)
        {
            GameObject target = SceneParts.Child(root, name, new Vector3(side * 10f, 1.5f, 5.5f));
            BoxCollider reach = target.AddComponent<BoxCollider>();
            reach.size = new Vector3(18f, 3f, 1f);
            reach.isTrigger = true;
            target.AddComponent<Owner>();
        }

        public static GameObject BuildPackage()
        {
            var root = new GameObject("Paperboy Package");
            root.SetActive(false);
            root.AddComponent<BoltEntity>();
            Rigidbody rb = root.AddComponent<Rigidbody>();
            rb.mass = 0.2f;
            rb.isKinematic = true;
            root.AddComponent<SphereCollider>().radius = 0.3f;
            root.AddComponent<Owner>();
            root.AddComponent<ConstantVelocity>();
            root.AddComponent<PackagePhysics>();
            return root;
        }
    }

    /// <summary>
    /// The physics' part for a paper that the plain physics step leaves out: its layer flies through the paperboys, its
    /// thrower's body included, and once it has touched something (ConstantVelocity lets go) it drops there, as friction
    /// would stop it, instead of sliding on along the street.
    /// </summary>
    public sealed class PackagePhysics : MonoBehaviour
    {
        private void Start()
        {
            Collider mine = GetComponent<Collider>();
            foreach (NetworkedGooberPaperboyController paperboy in FindObjectsOfType<NetworkedGooberPaperboyController>())
                foreach (Collider theirs in paperboy.GetComponentsInChildren<Collider>())
                    Physics.IgnoreCollision(mine, theirs);
        }

        private void FixedUpdate()
        {
            if (!GetComponent<ConstantVelocity>().disabled) return;
            Rigidbody rb = GetComponent<Rigidbody>();
            rb.velocity = new Vector3(0f, rb.velocity.y, 0f);
        }
    }
}
