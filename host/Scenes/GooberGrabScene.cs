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
            MatchSceneParts.Arena(new Vector3(24f, 1f, 16f));
            GameObject rig = MatchSceneParts.CameraRig(new Vector3(0f, 13f, -13f), Quaternion.Euler(45f, 0f, 0f));
            Canvas canvas = MatchSceneParts.Canvas();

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
                game.spawns[i] = MatchSceneParts.Point(go, "Respawn " + (i + 1), new Vector3(-4.5f + 3f * i, 0.05f, -4f), Quaternion.Euler(0f, 180f, 0f));

            game.canvas = canvas;
            game.scoresText = MatchSceneParts.Scores(canvas);
            game.gameTimer = MatchSceneParts.Text(canvas.gameObject, "Timer", new Vector3(0f, 500f, 0f));
            game.gameTimerClock = MatchSceneParts.Image(canvas.gameObject, "Timer Clock");
            game.gameStartTransition = MatchSceneParts.Image(canvas.gameObject, "Start Transition");
            game.waitForPlayersTransition = true;
            game.transition = MatchSceneParts.Image(canvas.gameObject, "Transition");
            game.winnerTextPrefab = MatchSceneParts.WinnerBanner();
            game.winnerVFXPrefab = MatchSceneParts.Prop("Winner VFX");
            game.countdownPrefab = MatchSceneParts.TextProp("Countdown");

            // The server drops collectables on the line from A to B, every spawnTime(gameTime) seconds: 0.9 s at the
            // start of the round, down to 0.5 s at its end.
            game.collectablePrefab = CollectablePrefab.Template;
            Vector3 a = new Vector3(-8f, 9f, -1f), b = new Vector3(8f, 9f, 1f);
            game.spawnRangeA = MatchSceneParts.Point(go, "Spawn Range A", a, Quaternion.identity);
            game.spawnRangeB = MatchSceneParts.Point(go, "Spawn Range B", b, Quaternion.identity);
            game.spawnTime = MatchSceneParts.Line(0f, 0.9f, game.timeLimit, 0.5f);
            game.wanderTargetTransforms = new List<Transform>();
            for (int i = 0; i < 5; i++)
            {
                Vector3 p = Vector3.Lerp(a, b, 0.05f + 0.225f * i);
                p.y = 0f;
                game.wanderTargetTransforms.Add(MatchSceneParts.Point(go, "Wander Target " + (i + 1), p, Quaternion.identity));
            }
        }
    }

    /// <summary>
    /// The pieces the match's scenes share: ground, camera rig, canvas and UI parts, and the blank art assets the
    /// scripts instantiate (parked in the scene, active like a prefab asset is, with no scripts of their own).
    /// </summary>
    internal static class MatchSceneParts
    {
        // A floor whose top is at y = 0 (size.x by size.z) with walls around it.
        internal static void Arena(Vector3 size)
        {
            var ground = new GameObject("Ground");
            Box(ground, "Floor", new Vector3(0f, -0.5f, 0f), new Vector3(size.x, 1f, size.z));
            Box(ground, "Wall North", new Vector3(0f, 1.5f, size.z / 2f + 0.5f), new Vector3(size.x + 2f, 3f, 1f));
            Box(ground, "Wall South", new Vector3(0f, 1.5f, -size.z / 2f - 0.5f), new Vector3(size.x + 2f, 3f, 1f));
            Box(ground, "Wall East", new Vector3(size.x / 2f + 0.5f, 1.5f, 0f), new Vector3(1f, 3f, size.z));
            Box(ground, "Wall West", new Vector3(-size.x / 2f - 0.5f, 1.5f, 0f), new Vector3(1f, 3f, size.z));
        }

        private static void Box(GameObject parent, string name, Vector3 position, Vector3 size)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = position;
            go.AddComponent<BoxCollider>().size = size;
        }

        // The camera on a rig: ScreenShake jitters the camera, game code moves the rig (the camera's root).
        internal static GameObject CameraRig(Vector3 position, Quaternion rotation)
        {
            var rig = new GameObject("Camera Rig");
            rig.transform.position = position;
            rig.transform.rotation = rotation;
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.transform.SetParent(rig.transform, false);
            Camera camera = cam.AddComponent<Camera>();
            cam.AddComponent<AudioListener>();
            cam.AddComponent<ScreenShake>().camera = camera;
            cam.AddComponent<CameraContainer>().container = rig;
            return rig;
        }

        internal static Canvas Canvas()
        {
            return new GameObject("Canvas").AddComponent<Canvas>();
        }

        internal static Transform Point(GameObject parent, string name, Vector3 position, Quaternion rotation)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.position = position;
            go.transform.rotation = rotation;
            return go.transform;
        }

        internal static TextMeshProUGUI Text(GameObject parent, string name, Vector3 position)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = position;
            return go.AddComponent<TextMeshProUGUI>();
        }

        // A full-screen image with a material of its own (the transitions fade its _Transition).
        internal static Image Image(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            Image image = go.AddComponent<Image>();
            image.material = new Material { name = name };
            return image;
        }

        // The score labels, one per seat along the top, and the "+35" popup they spawn.
        internal static GameScores Scores(Canvas canvas)
        {
            var go = new GameObject("Scores");
            go.transform.SetParent(canvas.transform, false);
            GameScores scores = go.AddComponent<GameScores>();
            scores.canvas = canvas;
            for (int i = 0; i < 4; i++)
                scores.text.Add(Text(go, "Score " + (i + 1), new Vector3(-600f + 400f * i, 450f, 0f)));
            scores.popupPrefab = TextProp("Score Popup");
            scores.popupBadPrefab = TextProp("Score Popup Bad");
            return scores;
        }

        internal static GameObject Prop(string name)
        {
            return new GameObject(name);
        }

        internal static GameObject TextProp(string name)
        {
            GameObject go = Prop(name);
            Text(go, "Text", Vector3.zero);
            return go;
        }

        internal static GameObject WinnerBanner()
        {
            GameObject go = Prop("Winner Banner");
            WinnerCanvas banner = go.AddComponent<WinnerCanvas>();
            banner.theWinnerIs = Text(go, "The Winner Is", Vector3.zero);
            banner.winnerName = Text(go, "Winner Name", Vector3.zero);
            banner.draw = Text(go, "Draw", Vector3.zero);
            return go;
        }

        // A straight line from (t0, v0) to (t1, v1), held beyond its ends.
        internal static AnimationCurve Line(float t0, float v0, float t1, float v1)
        {
            float slope = (v1 - v0) / (t1 - t0);
            return new AnimationCurve(new Keyframe(t0, v0, slope, slope), new Keyframe(t1, v1, slope, slope));
        }
    }
}
