using UnityEngine;

namespace Host
{
    /// <summary>
    /// BoltPrefabs.Goober_Bubble (PlayerType.GooberBubble): the rolling bubble ball of the physics-ball games. The root
    /// is the ball: a Rigidbody with a sphere whose ProcessCollision ("Bumper") reports ball-on-ball hits,
    /// NetworkedBubbleControllerBehaviour, which pushes it by its seat's stick or the game's AI, and PhysicsRewindData
    /// with its smoothed proxy. Inside it sits a goober: GooberPrefab's model and the CharacterModel that dresses it.
    /// </summary>
    public static class BubblePrefab
    {
        // Two balls touch when their centres are closer than 3.55, as the games test it: the spheres meet at 3.5, so two
        // balls in contact pass that test (the physics step leaves them just touching).
        public const float Radius = 1.75f;

        public static GameObject Build()
        {
            var root = new GameObject("Goober Bubble");
            root.SetActive(false);
            root.tag = "Player";
            root.layer = LayerMask.NameToLayer("CharacterPhysics");

            GameObject goober = SceneParts.Child(root, "Goober", new Vector3(0f, -1f, 0f));
            GooberPrefab.Look(goober, GooberPrefab.Model(goober));

            root.AddComponent<Rigidbody>().mass = 1f;
            root.AddComponent<SphereCollider>().radius = Radius;
            root.AddComponent<ProcessCollision>().id = "Bumper";
            root.AddComponent<BoltEntity>();
            root.AddComponent<PhysicsRewindData>();
            root.AddComponent<NetworkedBubbleControllerBehaviour>();
            return root;
        }
    }
}
