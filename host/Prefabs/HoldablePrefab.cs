using Chronos;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The objects goobers pick up and carry (tagged "Holdable", a body, one collider, a HoldableObject whose index comes
    /// from the attach token): the goober head of Quality Control (BoltPrefabs.Networked_Holdable_Goober_Head), coloured
    /// by the player it is dealt to; Quality Control's bomb (BoltPrefabs.Quality_Control_Bomb); and Zombie Brawl's brain
    /// (BoltPrefabs.Networked_Holdable_Brain), which falls only while nobody holds it and gives off particles once a
    /// zombie eats it.
    /// </summary>
    public static class HoldablePrefab
    {
        // The bomb's template, which the lobby's PrefabSpawner spawns.
        public static GameObject Bomb;

        public static GameObject BuildHead()
        {
            GameObject root = Holdable("Goober Head", 0.35f);
            root.AddComponent<HoldableObject>();
            Head head = root.AddComponent<Head>();
            head.head = Part(root, "Head Mesh", Vector3.zero);
            head.leftEyelid = Part(root, "Left Eyelid", new Vector3(-0.12f, 0.12f, 0.3f));
            head.rightEyelid = Part(root, "Right Eyelid", new Vector3(0.12f, 0.12f, 0.3f));
            head.headAnimator = root.AddComponent<Animator>();
            root.AddComponent<SetHeadColor>();
            return root;
        }

        public static GameObject BuildBomb()
        {
            GameObject root = Holdable("Quality Control Bomb", 0.35f);
            root.AddComponent<HoldableObject>();
            return Bomb = root;
        }

        public static GameObject BuildBrain()
        {
            GameObject root = Holdable("Brain", 0.25f);
            root.AddComponent<HoldableObjectGravity>();
            root.AddComponent<Timeline>();
            SceneParts.Child(root, "Eaten VFX", Vector3.zero).AddComponent<ParticleSystem>().enableEmission = false;
            return root;
        }

        private static GameObject Holdable(string name, float radius)
        {
            var root = new GameObject(name);
            root.SetActive(false);
            root.tag = "Holdable";
            root.AddComponent<BoltEntity>();
            root.AddComponent<Rigidbody>().mass = 0.3f;
            root.AddComponent<SphereCollider>().radius = radius;
            return root;
        }

        // A part of the model with a material of its own (the head's colour is set on it).
        private static GameObject Part(GameObject parent, string name, Vector3 position)
        {
            GameObject part = SceneParts.Child(parent, name, position);
            part.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = name };
            return part;
        }
    }
}
