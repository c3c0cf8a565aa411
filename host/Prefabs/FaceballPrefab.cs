using UnityEngine;

namespace Host
{
    /// <summary>
    /// Faceball's two Bolt prefabs. BoltPrefabs.Goober_Bubble_Face (PlayerType.GooberBubbleFace): the bubble ball
    /// (BubblePrefab) with a face plate on its front that takes its seat's colour (SetColorFromCharacter).
    /// BoltPrefabs.Faceball_Ball: the ball the bubbles fight over, a rolling sphere (FaceballBehaviour with its Bolt colour,
    /// PhysicsRewindData's proxy, the ProcessCollision "Ball" a bubble's bumper hits) whose renderer SetColor paints in its
    /// holder's colour.
    /// </summary>
    public static class FaceballPrefab
    {
        // The ball rests on the floor where the server puts it, 1.24 up.
        public const float BallRadius = 1.24f;

        public static GameObject Build()
        {
            GameObject root = BubblePrefab.Build();
            root.name = "Goober Bubble Face";
            GameObject face = SceneParts.Child(root, "Face", new Vector3(0f, 0f, BubblePrefab.Radius));
            face.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Face" };
            face.AddComponent<SetColorFromCharacter>();
            return root;
        }

        public static GameObject BuildBall()
        {
            var root = new GameObject("Faceball Ball");
            root.SetActive(false);
            root.AddComponent<Rigidbody>().mass = 1f;
            root.AddComponent<SphereCollider>().radius = BallRadius;
            root.AddComponent<ProcessCollision>().id = "Ball";
            MeshRenderer look = root.AddComponent<MeshRenderer>();
            look.sharedMaterial = new Material { name = "Faceball" };
            SetColor paint = root.AddComponent<SetColor>();
            paint.renderers = new Renderer[] { look };
            paint.color = Color.white;
            root.AddComponent<BoltEntity>();
            root.AddComponent<PhysicsRewindData>();
            root.AddComponent<FaceballBehaviour>();
            return root;
        }
    }
}
