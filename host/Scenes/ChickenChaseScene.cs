using UnityEngine;

namespace Host
{
    /// <summary>
    /// "ChickenChase": a walled floor with a fenced pen in each corner, the camera rig, the round (SceneParts.Round, the
    /// seats in a row along the front) and GameManager_ChickenChase with the pens' goal areas (PlayerGoalArea, seat 0's at
    /// the front left, then clockwise seen from above), the floor's centre and twelve chickens: eleven in the middle and
    /// one in the nook between the front wall and seat 0's fence, beside seat 0's spawn. A pen is 6 by 6, fenced 1.2 high
    /// on its two open sides: a "Fence" trigger hugs each fence (a bot that touches it empty-handed jumps) and an "AIJump"
    /// band lies across it, 4 deep (a bot carrying a chicken jumps there). A chicken is a light body tagged "Holdable"
    /// that runs from goobers (AvoidController) and whose tag part ("Chicken", TagForwarder) the goal areas count.
    /// Goobers pick chickens up and drop them with B.
    /// </summary>
    public static class ChickenChaseScene
    {
        public const float HalfWidth = 12f, HalfDepth = 10f, Pen = 6f, FenceWidth = 1f;

        public static void Build()
        {
            SceneParts.Arena(new Vector3(2f * HalfWidth, 1f, 2f * HalfDepth));
            SceneParts.CameraRig(new Vector3(0f, 17f, -17f), Quaternion.Euler(45f, 0f, 0f));
            GameManager_ChickenChase game = SceneParts.Round<GameManager_ChickenChase>(SceneParts.Canvas(), PlayerType.GooberController, new Vector3(-3.5f, 0.05f, -8f), new Vector3(2.5f, 0f, 0f), Quaternion.Euler(0f, 180f, 0f));
            GameObject go = game.gameObject;
            game.playerController.enablePickupObject = true;
            game.playerController.pickupObject = ControllerLogicBase.Button.B;
            game.center = SceneParts.Point(go, "Center", Vector3.zero, Quaternion.identity);

            var pens = new GameObject("Pens");
            for (int i = 0; i < 4; i++)
                game.goals.Add(PenAt(pens, i, i == 0 || i == 1 ? -1f : 1f, i == 0 || i == 3 ? -1f : 1f));

            var flock = new GameObject("Chickens");
            for (int i = 0; i < 11; i++)
                game.chickens.Add(Chicken(flock, new Vector3(-5f + 2f * (i % 6), 0f, i < 6 ? 2f : 4.5f)));
            // One in the nook between the front wall and the fence of seat 0's pen, where it runs from seat 0's spawn.
            game.chickens.Add(Chicken(flock, new Vector3(-HalfWidth + Pen + 1f, 0f, -HalfDepth + 0.5f)));
        }

        // Seat i's pen in the corner at (sx, sz) = (±1, ±1): its goal area, fences, and the triggers the bots jump at.
        private static PlayerGoalArea PenAt(GameObject parent, int seat, float sx, float sz)
        {
            Vector3 corner = new Vector3(sx * HalfWidth, 0f, sz * HalfDepth);
            Vector3 middle = corner - new Vector3(sx, 0f, sz) * (Pen / 2f);
            GameObject pen = SceneParts.Child(parent, "Pen " + (seat + 1), middle);
            BoxCollider area = pen.AddComponent<BoxCollider>();
            area.size = new Vector3(Pen, 3f, Pen);
            area.center = new Vector3(0f, 1.5f, 0f);
            area.isTrigger = true;
            PlayerGoalArea goal = pen.AddComponent<PlayerGoalArea>();
            goal.owner = seat;

            // The fence along the pen's inner x side, and the one along its inner z side.
            Vector3 xSide = new Vector3(corner.x - sx * Pen, 0.6f, middle.z), zSide = new Vector3(middle.x, 0.6f, corner.z - sz * Pen);
            Fence(pen, xSide, new Vector3(FenceWidth, 1.2f, Pen));
            Fence(pen, zSide, new Vector3(Pen, 1.2f, FenceWidth));
            return goal;
        }

        // A fence (thin along x or z) with the trigger that hugs it and the band 2 deep on either side of it.
        private static void Fence(GameObject pen, Vector3 position, Vector3 size)
        {
            GameObject fence = SceneParts.Child(pen, "Fence", Vector3.zero);
            fence.transform.position = position;
            fence.AddComponent<BoxCollider>().size = size;
            SceneParts.Trigger(pen, "Fence", position, size + new Vector3(0.8f, 1f, 0.8f));
            SceneParts.Trigger(pen, "AIJump", position, new Vector3(size.x == FenceWidth ? 4f : size.x, 2f, size.z == FenceWidth ? 4f : size.z));
        }

        private static Transform Chicken(GameObject parent, Vector3 ground)
        {
            GameObject chicken = SceneParts.Child(parent, "Chicken", ground + new Vector3(0f, 0.35f, 0f));
            chicken.tag = "Holdable";
            Rigidbody body = chicken.AddComponent<Rigidbody>();
            body.mass = 0.3f;
            body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
            chicken.AddComponent<SphereCollider>().radius = 0.35f;
            chicken.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Chicken" };
            GameObject part = SceneParts.Child(chicken, "Tag", Vector3.zero);
            part.tag = "Chicken";
            part.AddComponent<TagForwarder>().obj = chicken;
            chicken.AddComponent<BoltEntity>();
            chicken.AddComponent<NetworkedTransformBehaviour>();
            chicken.AddComponent<HoldableObject>();
            chicken.AddComponent<AvoidController>();
            chicken.AddComponent<Chicken>();
            return chicken.transform;
        }
    }
}
