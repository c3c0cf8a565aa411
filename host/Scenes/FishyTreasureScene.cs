using UnityEngine;

namespace Host
{
    /// <summary>
    /// "FishyTreasure": a side-on tank of water (x −16..16 between the walls, y 0..14 between seabed and surface) seen by
    /// a camera looking along +z, the round (SceneParts.Round) of swimmers in a row above the middle, and
    /// GameManager_FishyTreasure with: six treasure chests on the seabed, one under each seat and one at each end (scene
    /// entities of UnderwaterTreasureBehaviour, each a "CrownPickup" trigger), the four seats' goals (TargetVFX) near the
    /// tank's corners, the AI's wander targets over the chests, two zappy fish ("ZappyFish" collision) swimming to and fro
    /// across the water on PlatformMovement, and the explosion of a stun.
    /// </summary>
    public static class FishyTreasureScene
    {
        public const float HalfWidth = 16f, Depth = 14f;

        public static void Build()
        {
            var tank = new GameObject("Tank");
            Wall(tank, "Seabed", new Vector3(0f, -0.5f, 0f), new Vector3(2f * HalfWidth + 2f, 1f, 10f));
            Wall(tank, "Surface", new Vector3(0f, Depth + 0.5f, 0f), new Vector3(2f * HalfWidth + 2f, 1f, 10f));
            Wall(tank, "Wall West", new Vector3(-HalfWidth - 0.5f, Depth / 2f, 0f), new Vector3(1f, Depth, 10f));
            Wall(tank, "Wall East", new Vector3(HalfWidth + 0.5f, Depth / 2f, 0f), new Vector3(1f, Depth, 10f));

            SceneParts.CameraRig(new Vector3(0f, Depth / 2f, -30f), Quaternion.identity);
            GameManager_FishyTreasure game = SceneParts.Round<GameManager_FishyTreasure>(SceneParts.Canvas(), PlayerType.GooberSwimming,
                new Vector3(-6f, 6f, 0f), new Vector3(4f, 0f, 0f), Quaternion.Euler(0f, 90f, 0f));
            game.explosionPrefab = SceneParts.Explosion();

            var chests = new GameObject("Treasures");
            for (int i = 0; i < 6; i++)
            {
                float x = -10f + 4f * i;
                GameObject chest = SceneParts.Child(chests, "Treasure " + (i + 1), new Vector3(x, 0.5f, 0f));
                BoxCollider box = chest.AddComponent<BoxCollider>();
                box.size = new Vector3(1f, 1f, 1f);
                box.isTrigger = true;
                chest.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Treasure" };
                chest.AddComponent<ProcessTrigger>().id = "CrownPickup";
                chest.AddComponent<BoltEntity>();
                game.treasures.Add(chest.AddComponent<UnderwaterTreasureBehaviour>());
                game.wanderTargets.Add(SceneParts.Point(game.gameObject, "Wander " + (i + 1), new Vector3(x, 0.8f, 0f), Quaternion.identity));
            }

            // Seat 0 bottom left, 1 top left, 2 top right, 3 bottom right.
            var goals = new GameObject("Goals");
            float[] goalX = { -GoalX, -GoalX, GoalX, GoalX }, goalY = { BottomGoalY, TopGoalY, TopGoalY, BottomGoalY };
            for (int i = 0; i < 4; i++)
            {
                GameObject goal = SceneParts.Child(goals, "Goal " + (i + 1), new Vector3(goalX[i], goalY[i], 0f));
                goal.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Goal" };
                TargetVFX vfx = goal.AddComponent<TargetVFX>();
                vfx.index = i;
                vfx.owner = i;
                game.goals.Add(vfx);
            }

            Fish(game.gameObject, "Zappy Fish 1", 4f, 0f);
            Fish(game.gameObject, "Zappy Fish 2", 9.5f, 4f);
        }

        // The goals stand in from the tank's ends, on the seabed and as high as a swimmer reaches under the surface: a
        // carrier's chest hangs 0.8 under it, so it is within reach of a goal the swimmer swims to or over.
        public const float GoalX = HalfWidth - 2f, BottomGoalY = 0f, TopGoalY = Depth - 2.5f;

        private static void Wall(GameObject parent, string name, Vector3 position, Vector3 size)
        {
            SceneParts.Child(parent, name, position).AddComponent<BoxCollider>().size = size;
        }

        // A zappy fish at height y, swimming across the tank and back every 8 s (starting `phase` seconds in), its body
        // kinematic so that it pushes the swimmers it meets.
        private static void Fish(GameObject parent, string name, float y, float phase)
        {
            GameObject path = SceneParts.Child(parent, name + " Path", Vector3.zero);
            float[] xs = { -12f, 12f, -12f };
            var mover = new GameObject(name);
            mover.transform.position = new Vector3(xs[0], y, 0f);
            PlatformMovement swim = mover.AddComponent<PlatformMovement>();
            for (int i = 0; i < xs.Length; i++)
            {
                MovementSequenceElement point = SceneParts.Point(path, "Point " + (i + 1), new Vector3(xs[i], y, 0f), Quaternion.identity).gameObject
                    .AddComponent<MovementSequenceElement>();
                point.time = 4f * i;
                swim.waypoints.Add(point);
            }
            swim.currentTime = phase;
            mover.AddComponent<Rigidbody>().isKinematic = true;
            mover.AddComponent<SphereCollider>().radius = 0.6f;
            mover.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Zappy Fish" };
            mover.AddComponent<ProcessCollision>().id = "ZappyFish";
        }
    }
}
