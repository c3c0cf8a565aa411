using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "SlipperySprint": a rectangular ring of track (its middle line 32 by 20, 6 wide, railed on the outside) round a
    /// pit, run the other way from the clock seen from above. Three checkpoint gates ("Checkpoint_0" on the south
    /// straight, "Checkpoint_1" on the east side, "Checkpoint_2" on the north straight: triggers whose objects the
    /// manager respawns seats at) and, below the whole track, the "Respawn" trigger a seat that slides off into the pit
    /// falls into. The seats start in a row behind checkpoint 0; the bots follow 16 waypoints round the ring, waypoints
    /// 0, 5 and 9 just past the three gates.
    /// </summary>
    public static class SlipperySprintScene
    {
        private static readonly Vector3[] Waypoints =
        {
            new Vector3(4f, 0f, -10f), new Vector3(9f, 0f, -10f), new Vector3(14f, 0f, -9f), new Vector3(16f, 0f, -4f),
            new Vector3(16f, 0f, 1f), new Vector3(14.5f, 0f, 8.5f), new Vector3(8f, 0f, 10f), new Vector3(3f, 0f, 10f),
            new Vector3(-2f, 0f, 10f), new Vector3(-10f, 0f, 10f), new Vector3(-15f, 0f, 8f), new Vector3(-16f, 0f, 2f),
            new Vector3(-16f, 0f, -4f), new Vector3(-14f, 0f, -9f), new Vector3(-8f, 0f, -10f), new Vector3(-3f, 0f, -10f)
        };

        public static void Build()
        {
            var track = new GameObject("Track");
            Box(track, "South", new Vector3(0f, -0.5f, -10f), new Vector3(38f, 1f, 6f));
            Box(track, "North", new Vector3(0f, -0.5f, 10f), new Vector3(38f, 1f, 6f));
            Box(track, "East", new Vector3(16f, -0.5f, 0f), new Vector3(6f, 1f, 14f));
            Box(track, "West", new Vector3(-16f, -0.5f, 0f), new Vector3(6f, 1f, 14f));
            Box(track, "Rail South", new Vector3(0f, 1f, -13.5f), new Vector3(40f, 2f, 1f));
            Box(track, "Rail North", new Vector3(0f, 1f, 13.5f), new Vector3(40f, 2f, 1f));
            Box(track, "Rail East", new Vector3(19.5f, 1f, 0f), new Vector3(1f, 2f, 26f));
            Box(track, "Rail West", new Vector3(-19.5f, 1f, 0f), new Vector3(1f, 2f, 26f));
            Trigger(track, "Respawn", "Respawn", new Vector3(0f, -8f, 0f), new Vector3(100f, 2f, 80f));
            SceneParts.CameraRig(new Vector3(0f, 30f, -30f), Quaternion.Euler(50f, 0f, 0f));
            GameManager_SlipperySprint game = SceneParts.Round<GameManager_SlipperySprint>(SceneParts.Canvas(), PlayerType.GooberController, new Vector3(-2.5f, 0.05f, -12.25f), new Vector3(0f, 0f, 1.5f), Quaternion.Euler(0f, 90f, 0f));

            game.checkpointTransforms = new List<GameObject>
            {
                Trigger(track, "Checkpoint 0", "Checkpoint_0", new Vector3(0f, 0.05f, -10f), new Vector3(1f, 4f, 6f)),
                Trigger(track, "Checkpoint 1", "Checkpoint_1", new Vector3(16f, 0.05f, 3f), new Vector3(6f, 4f, 1f)),
                Trigger(track, "Checkpoint 2", "Checkpoint_2", new Vector3(-4f, 0.05f, 10f), new Vector3(1f, 4f, 6f))
            };
            for (int i = 0; i < Waypoints.Length; i++)
                game.aiWaypoints.Add(SceneParts.Point(game.gameObject, "Waypoint " + i, Waypoints[i], Quaternion.identity));
        }

        private static void Box(GameObject parent, string name, Vector3 position, Vector3 size)
        {
            SceneParts.Child(parent, name, position).AddComponent<BoxCollider>().size = size;
        }

        // A trigger box standing on position (size.y tall) whose ProcessTrigger tells the manager who went through.
        private static GameObject Trigger(GameObject parent, string name, string id, Vector3 position, Vector3 size)
        {
            GameObject go = SceneParts.Child(parent, name, position);
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, size.y / 2f, 0f);
            box.size = size;
            box.isTrigger = true;
            go.AddComponent<ProcessTrigger>().id = id;
            return go;
        }
    }
}
