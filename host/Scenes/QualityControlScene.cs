using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "QualityControl": the walled floor, the camera rig and the round (SceneParts.Round), with B to pick up and drop. Two
    /// waist-high conveyors (ProcessCollision "Conveyor") run along the back wall from the middle outwards; the server
    /// drops heads and bombs on their middle ends (spawnLocations), and at their outer ends whatever falls off lands on
    /// "DisableHoldable", where nobody can pick it up any more. The seats' funnels (a trigger "Goal_Player1..4" with its
    /// TargetVFX, and its goal for the bots) stand along the front, in seat order from west to east, with nothing between
    /// them and the conveyors. The forklift drives past behind the back wall.
    /// </summary>
    public static class QualityControlScene
    {
        private static readonly Vector3[] Goals =
        {
            new Vector3(-9f, 0f, -4f), new Vector3(-3f, 0f, -5.5f), new Vector3(3f, 0f, -5.5f), new Vector3(9f, 0f, -4f)
        };

        public static void Build()
        {
            SceneParts.Arena(new Vector3(24f, 1f, 16f));
            SceneParts.CameraRig(new Vector3(0f, 13f, -13f), Quaternion.Euler(45f, 0f, 0f));
            var game = SceneParts.Round<GameManager_QualityControl>(SceneParts.Canvas(), PlayerType.GooberController, new Vector3(-4.5f, 0.05f, -1f), new Vector3(3f, 0f, 0f), Quaternion.identity);
            GameObject go = game.gameObject;
            game.playerController.enablePickupObject = true;
            game.playerController.pickupObject = ControllerLogicBase.Button.B;
            // The chance a bot forgets its target each step: 4% for the weakest, 1% for the strongest.
            game.aiCurve = SceneParts.Line(0f, 0.04f, 1f, 0.01f);

            // A belt carries its load along its local left, 1.5 units a second (conveyorSpeed x 10 per second): the west
            // one west, the east one (turned round) east.
            game.conveyorSpeed = 0.15f;
            game.spawnLocations = new List<Transform>();
            foreach (float side in new[] { -1f, 1f })
            {
                GameObject belt = SceneParts.Child(go, "Conveyor", Vector3.zero);
                belt.transform.position = new Vector3(5f * side, 0.4f, 5f);
                belt.transform.rotation = Quaternion.Euler(0f, side > 0f ? 180f : 0f, 0f);
                belt.AddComponent<BoxCollider>().size = new Vector3(8f, 0.8f, 1.2f);
                belt.AddComponent<ProcessCollision>().id = "Conveyor";
                game.spawnLocations.Add(SceneParts.Point(go, "Spawn Location", new Vector3(1.6f * side, 2f, 5f), Quaternion.identity));
                SceneParts.Trigger(go, "DisableHoldable", new Vector3(10.4f * side, 0.5f, 5f), new Vector3(2f, 1f, 2f));
            }

            game.goals = new List<Transform>();
            game.funnels = new List<GameObject>();
            for (int i = 0; i < 4; i++)
            {
                GameObject funnel = SceneParts.Trigger(go, "Goal_Player" + (i + 1), Goals[i], new Vector3(4f, 3f, 4f));
                funnel.GetComponent<BoxCollider>().center = new Vector3(0f, 1.5f, 0f);
                funnel.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Funnel " + (i + 1) };
                funnel.AddComponent<TargetVFX>().index = i;
                game.funnels.Add(funnel);
                game.goals.Add(funnel.transform);
            }

            game.forklift = SceneParts.Child(go, "Forklift", new Vector3(0f, 0f, 10f));
            game.explosionPrefab = SceneParts.Prop("Explosion");
        }
    }
}
