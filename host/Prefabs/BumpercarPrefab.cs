using UnityEngine;

namespace Host
{
    /// <summary>
    /// BoltPrefabs.Goober_Networked_Bumpercar (PlayerType.GooberBumpercar): Bumper Cars' car, the bubble ball
    /// (BubblePrefab: its body, bumper, controller and the goober inside) with four balloons round its rim, front, back and
    /// sides, standing out past the body. Each balloon is a solid sphere with its ProcessCollision ("Balloon"), the
    /// SetColorFromCharacter that takes its seat's colour and tells whose it is, and IgnoreCollisionsOnSelf.
    /// </summary>
    public static class BumpercarPrefab
    {
        // From the car's centre to a balloon's, and the balloon's radius: a balloon reaches 2.5 out, past the body
        // (BubblePrefab.Radius).
        public const float BalloonOffset = 2f;
        public const float BalloonRadius = 0.5f;

        public static GameObject Build()
        {
            GameObject root = BubblePrefab.Build();
            root.name = "Goober Bumpercar";
            Vector3[] sides = { Vector3.forward, Vector3.right, Vector3.back, Vector3.left };
            for (int i = 0; i < sides.Length; i++)
            {
                GameObject balloon = SceneParts.Child(root, "Balloon " + (i + 1), sides[i] * BalloonOffset + new Vector3(0f, 0.5f, 0f));
                balloon.AddComponent<SphereCollider>().radius = BalloonRadius;
                balloon.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Balloon" };
                balloon.AddComponent<ProcessCollision>().id = "Balloon";
                balloon.AddComponent<SetColorFromCharacter>();
                balloon.AddComponent<IgnoreCollisionsOnSelf>();
            }
            return root;
        }
    }
}
