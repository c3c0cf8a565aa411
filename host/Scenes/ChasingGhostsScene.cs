using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "ChasingGhosts": a walled floor, the camera rig, the round (SceneParts.Round) and GameManager_ChasingGhosts with
    /// its four moving walls (networked blocks that the server raises to upPos or sinks to downPos, one at a time), the AI
    /// ghost that starts at the back of the floor and chases the nearest standing goober, faster as the round goes on
    /// (aiGhostSpeed: 2 units a second at the start, 5 at the time limit), and the points the bots wander between.
    /// </summary>
    public static class ChasingGhostsScene
    {
        public static void Build()
        {
            SceneParts.Arena(new Vector3(20f, 1f, 14f));
            SceneParts.CameraRig(new Vector3(0f, 15f, -15f), Quaternion.Euler(45f, 0f, 0f));
            GameManager_ChasingGhosts game = SceneParts.Round<GameManager_ChasingGhosts>(SceneParts.Canvas(), PlayerType.GooberController, new Vector3(-4.5f, 0.05f, -4f), new Vector3(3f, 0f, 0f), Quaternion.Euler(0f, 180f, 0f));
            GameObject go = game.gameObject;

            // A wall's centre is at y 1 when up (2 high, on the floor) and at y -1.1 when down (under the floor).
            game.upPos = SceneParts.Point(go, "Walls Up", new Vector3(0f, 1f, 0f), Quaternion.identity);
            game.downPos = SceneParts.Point(go, "Walls Down", new Vector3(0f, -1.1f, 0f), Quaternion.identity);
            var walls = new GameObject("Moving Walls");
            for (int i = 0; i < 4; i++)
            {
                GameObject wall = SceneParts.Child(walls, "Moving Wall " + (i + 1), new Vector3(i % 2 == 0 ? -4f : 4f, -1.1f, i < 2 ? -1f : 3f));
                wall.AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 0.5f);
                wall.AddComponent<BoltEntity>();
                game.movingWalls.Add(wall.AddComponent<NetworkedTransformBehaviour>());
            }

            game.aiGhost = SceneParts.Child(go, "AI Ghost", new Vector3(0f, 1.5f, 5.5f));
            GhostPrefab.Parts(game.aiGhost);
            game.aiGhostSpeed = SceneParts.Line(0f, 2f, game.timeLimit, 5f);

            var wander = new List<Transform>();
            for (int i = 0; i < 6; i++)
                wander.Add(SceneParts.Point(go, "Wander Target " + (i + 1), new Vector3(-7f + 7f * (i % 3), 0f, i < 3 ? -5f : 5f), Quaternion.identity));
            game.wanderTargetTransforms = wander;
        }
    }
}
