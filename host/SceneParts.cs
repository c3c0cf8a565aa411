using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The pieces the host's scenes and prefabs share: objects placed under a parent, ground, camera rig, canvas and UI
    /// parts, and the blank art assets the scripts instantiate (parked in the scene, active like a prefab asset is, with no
    /// scripts of their own).
    /// </summary>
    internal static class SceneParts
    {
        // An object made under parent at a local position (parented before anything is added, so nothing wakes in a
        // template).
        internal static GameObject Child(GameObject parent, string name, Vector3 localPosition)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPosition;
            return go;
        }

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

        // A floor whose top is at y = 0 (size.x by size.z) with open edges, for the games whose players fall off.
        internal static void Platform(Vector3 size)
        {
            Platform("Floor", Vector3.zero, size);
        }

        // A floor with no walls, its top at top (size.x by size.z): whoever walks off its edges falls.
        internal static GameObject Platform(string name, Vector3 top, Vector3 size)
        {
            var go = new GameObject(name);
            go.transform.position = top - new Vector3(0f, size.y / 2f, 0f);
            go.AddComponent<BoxCollider>().size = size;
            return go;
        }

        // A floor of n by n blocks under "Blocks", each 2 units square with its top at y = 0, centred on the origin, with
        // nothing below them.
        internal static System.Collections.Generic.List<GameObject> Blocks(int n)
        {
            var floor = new GameObject("Blocks");
            var blocks = new System.Collections.Generic.List<GameObject>();
            for (int x = 0; x < n; x++)
                for (int z = 0; z < n; z++)
                {
                    GameObject block = Child(floor, "Block " + (x * n + z + 1), new Vector3(1f - n + 2f * x, -0.5f, 1f - n + 2f * z));
                    block.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 2f);
                    blocks.Add(block);
                }
            return blocks;
        }

        internal static void Box(GameObject parent, string name, Vector3 position, Vector3 size)
        {
            Child(parent, name, position).AddComponent<BoxCollider>().size = size;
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
            GameObject go = Child(parent, name, Vector3.zero);
            go.transform.position = position;
            go.transform.rotation = rotation;
            return go.transform;
        }

        internal static TextMeshProUGUI Text(GameObject parent, string name, Vector3 position)
        {
            return Child(parent, name, position).AddComponent<TextMeshProUGUI>();
        }

        // A full-screen image with a material of its own (the transitions fade its _Transition).
        internal static Image Image(GameObject parent, string name)
        {
            Image image = Child(parent, name, Vector3.zero).AddComponent<Image>();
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

        // Two balls meeting: a blank burst that shakes the screen as the game sets it and is gone two seconds later. The
        // parked one sits under an inactive holder, so that, like a prefab asset, it neither shakes nor goes.
        internal static GameObject Explosion()
        {
            var shelf = new GameObject("Explosion Asset");
            shelf.SetActive(false);
            GameObject go = Child(shelf, "Explosion", Vector3.zero);
            go.AddComponent<ScreenShaker>().intensity = 0f;
            go.AddComponent<DestroyAfterTime>();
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

        // A minigame's round: the manager T on "GameManager" with the controller templates, the seats' spawns ("Respawn
        // 1..4", the first at firstSpawn, each next one step further, all facing the same way), and the round's UI on the
        // canvas: timer, clock, score labels, the start and the waiting-for-players transitions, the winner banner and
        // the countdown. The players it creates are of the given type.
        internal static T Round<T>(Canvas canvas, PlayerType players, Vector3 firstSpawn, Vector3 step, Quaternion facing) where T : GameManagerBase
        {
            T game = Manager<T>(players, i => firstSpawn + step * i, facing);
            game.canvas = canvas;
            game.scoresText = Scores(canvas);
            game.gameTimer = Text(canvas.gameObject, "Timer", new Vector3(0f, 500f, 0f));
            game.gameTimerClock = Image(canvas.gameObject, "Timer Clock");
            game.gameStartTransition = Image(canvas.gameObject, "Start Transition");
            game.waitForPlayersTransition = true;
            game.transition = Image(canvas.gameObject, "Transition");
            game.winnerTextPrefab = WinnerBanner();
            game.winnerVFXPrefab = Prop("Winner VFX");
            game.countdownPrefab = TextProp("Countdown");
            return game;
        }

        // The manager T on "GameManager" with the controller templates and the seats' spawns ("Respawn 1..4" at spawn(i),
        // all facing the same way); the players it creates are of the given type.
        internal static T Manager<T>(PlayerType players, System.Func<int, Vector3> spawn, Quaternion facing) where T : GameManagerBase
        {
            var go = new GameObject("GameManager");
            ControllerPlayer player = go.AddComponent<ControllerPlayer>();
            ControllerAI ai = go.AddComponent<ControllerAI>();
            T game = go.AddComponent<T>();
            game.gamePlayerPrefab = players;
            game.audio = new System.Collections.Generic.List<AudioSource>();
            game.playerController = player;
            game.aiController = ai;
            game.spawns = new Transform[4];
            for (int i = 0; i < 4; i++)
                game.spawns[i] = Point(go, "Respawn " + (i + 1), spawn(i), facing);
            return game;
        }

        // A trigger box of the given size at a world position, whose ProcessTrigger tells the game manager its id.
        internal static GameObject Trigger(GameObject parent, string id, Vector3 position, Vector3 size)
        {
            GameObject go = Child(parent, id, Vector3.zero);
            go.transform.position = position;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = true;
            go.AddComponent<ProcessTrigger>().id = id;
            return go;
        }

        // A straight line from (t0, v0) to (t1, v1), held beyond its ends.
        internal static AnimationCurve Line(float t0, float v0, float t1, float v1)
        {
            float slope = (v1 - v0) / (t1 - t0);
            return new AnimationCurve(new Keyframe(t0, v0, slope, slope), new Keyframe(t1, v1, slope, slope));
        }

        // The intro text the manager finds under it (a MovementSequencer) and plays once everyone is in: shown at once, gone
        // 3.5 s later; the Gauntlet and the adventure put their overview camera away 3 s into it.
        internal static void Intro(GameObject manager)
        {
            GameObject intro = Child(manager, "Intro Text", Vector3.zero);
            intro.AddComponent<MovementSequencer>();
            Child(intro, "Shown", Vector3.zero).AddComponent<MovementSequenceElement>();
            Child(intro, "Gone", Vector3.zero).AddComponent<MovementSequenceElement>().time = 3.5f;
        }

        // The seven split-screen player cameras of the Gauntlet and the adventure, as their managers number them (full
        // screen, two halves, four quarters): each a follower T behind and above its goober, with its canvas, death
        // effect and tint.
        internal static void PlayerCameras<T>(System.Collections.Generic.List<T> cameras) where T : CameraFollower
        {
            for (int i = 0; i < 7; i++)
            {
                GameObject cam = new GameObject("Player Camera " + (i + 1));
                cam.AddComponent<Camera>();
                T follower = cam.AddComponent<T>();
                follower.offset = new Vector3(0f, 4f, -7f);
                follower.canvas = Child(cam, "Canvas", Vector3.zero).AddComponent<Canvas>();
                cam.AddComponent<DeathScreenEffect>().effect = new Material { name = "Death Screen" };
                cam.AddComponent<ScreenTint>().effect = new Material { name = "Tint" };
                cameras.Add(follower);
            }
        }

        // A prefab asset with parts and scripts that the scene's scripts instantiate: held under an inactive object, so
        // it does not play in the scene, while its copies come out active.
        internal static GameObject Template(string name)
        {
            var holder = new GameObject(name + " Prefab");
            holder.SetActive(false);
            return Child(holder, name, Vector3.zero);
        }
    }
}
