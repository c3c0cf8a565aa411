using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// "GooberGrab": a walled floor, the camera rig, the round's UI (timer, clock, score labels, the start and the
    /// waiting-for-players transitions) and GameManager_GooberGrab with its spawns ("Respawn 1..4"), controller templates,
    /// the line the server drops collectables along, the spawn-time curve and the AI's wander targets on that line.
    /// </summary>
    public static class GooberGrabScene
    {
        public static void Build()
        {
            SceneParts.Arena(new Vector3(24f, 1f, 16f));
            GameObject rig = SceneParts.CameraRig(new Vector3(0f, 13f, -13f), Quaternion.Euler(45f, 0f, 0f));
            Canvas canvas = SceneParts.Canvas();

            var go = new GameObject("GameManager");
            ControllerPlayer player = go.AddComponent<ControllerPlayer>();
            ControllerAI ai = go.AddComponent<ControllerAI>();
            GameManager_GooberGrab game = go.AddComponent<GameManager_GooberGrab>();
            game.gamePlayerPrefab = PlayerType.GooberController;
            game.audio = new System.Collections.Generic.List<AudioSource>();
            game.playerController = player;
            game.aiController = ai;
            game.spawns = new Transform[4];
            for (int i = 0; i < 4; i++)
                game.spawns[i] = SceneParts.Point(go, "Respawn " + (i + 1), new Vector3(-4.5f + 3f * i, 0.05f, -4f), Quaternion.Euler(0f, 180f, 0f));

            game.canvas = canvas;
            game.scoresText = SceneParts.Scores(canvas);
            game.gameTimer = SceneParts.Text(canvas.gameObject, "Timer", new Vector3(0f, 500f, 0f));
            game.gameTimerClock = SceneParts.Image(canvas.gameObject, "Timer Clock");
            game.gameStartTransition = SceneParts.Image(canvas.gameObject, "Start Transition");
            game.waitForPlayersTransition = true;
            game.transition = SceneParts.Image(canvas.gameObject, "Transition");
            game.winnerTextPrefab = SceneParts.WinnerBanner();
            game.winnerVFXPrefab = SceneParts.Prop("Winner VFX");
            game.countdownPrefab = SceneParts.TextProp("Countdown");

            // The server drops collectables on the line from A to B, every spawnTime(gameTime) seconds: 0.9 s at the
            // start of the round, down to 0.5 s at its end.
            game.collectablePrefab = CollectablePrefab.Template;
            Vector3 a = new Vector3(-8f, 9f, -1f), b = new Vector3(8f, 9f, 1f);
            game.spawnRangeA = SceneParts.Point(go, "Spawn Range A", a, Quaternion.identity);
            game.spawnRangeB = SceneParts.Point(go, "Spawn Range B", b, Quaternion.identity);
            game.spawnTime = SceneParts.Line(0f, 0.9f, game.timeLimit, 0.5f);
            game.wanderTargetTransforms = new List<Transform>();
            for (int i = 0; i < 5; i++)
            {
                Vector3 p = Vector3.Lerp(a, b, 0.05f + 0.225f * i);
                p.y = 0f;
                game.wanderTargetTransforms.Add(SceneParts.Point(go, "Wander Target " + (i + 1), p, Quaternion.identity));
            }
        }
    }
}
