using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "GooberGrab" and "Jumpman", the two games of falling collectables: a walled floor, the camera rig, the round
    /// (SceneParts.Round) and the game's manager with the line the server drops collectables along, the spawn-time curve
    /// and the AI's wander targets on that line. Both managers read the same fields; Jumpman's halves the spawn rate and
    /// drops them three times as large.
    /// </summary>
    public static class GooberGrabScene
    {
        public static void Build()
        {
            Build(Round<GameManager_GooberGrab>());
        }

        public static void BuildJumpman()
        {
            Build(Round<GameManager_Jumpman>());
        }

        internal static T Round<T>() where T : GameManagerBase
        {
            SceneParts.Arena(new Vector3(24f, 1f, 16f));
            SceneParts.CameraRig(new Vector3(0f, 13f, -13f), Quaternion.Euler(45f, 0f, 0f));
            return SceneParts.Round<T>(SceneParts.Canvas(), PlayerType.GooberController, new Vector3(-4.5f, 0.05f, -4f), new Vector3(3f, 0f, 0f), Quaternion.Euler(0f, 180f, 0f));
        }

        // The two managers are not related but name these fields alike, as their scenes would set them.
        private static void Build(dynamic game)
        {
            GameObject go = game.gameObject;

            // The server drops collectables on the line from A to B, every spawnTime(gameTime) seconds: 0.9 s at the
            // start of the round, down to 0.5 s at its end.
            game.collectablePrefab = CollectablePrefab.Template;
            Vector3 a = new Vector3(-8f, 9f, -1f), b = new Vector3(8f, 9f, 1f);
            game.spawnRangeA = SceneParts.Point(go, "Spawn Range A", a, Quaternion.identity);
            game.spawnRangeB = SceneParts.Point(go, "Spawn Range B", b, Quaternion.identity);
            game.spawnTime = SceneParts.Line(0f, 0.9f, game.timeLimit, 0.5f);
            var wander = new List<Transform>();
            for (int i = 0; i < 5; i++)
            {
                Vector3 p = Vector3.Lerp(a, b, 0.05f + 0.225f * i);
                p.y = 0f;
                wander.Add(SceneParts.Point(go, "Wander Target " + (i + 1), p, Quaternion.identity));
            }
            game.wanderTargetTransforms = wander;
        }
    }
}
