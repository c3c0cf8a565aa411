using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// "Gauntlet" (Party mode): the round (SceneParts.Round) of goobers facing +z, and GameManager_Gauntlet with the
    /// rooms it lays end to end along +z from the seed: the start room at spawnStartPosition, numRooms rooms drawn from
    /// four (a hammer swinging across the path, a low spinner arm, a pit of water with "Splash" at its surface and
    /// "Respawn" under it, a block pushing to and fro across the path, "Ragdoll"), then the finish room with its
    /// "Color_Tile_Finish" tile. Every room is 8 wide between walls, with its own trigger (GauntletChunk) over it, and
    /// the hazard rooms a GauntletProximityCuller over their hazards' boxes. Also the seven split-screen player cameras
    /// (CameraFollower with its death effect, tint and canvas), the overview camera of the intro, the progress bars and
    /// heads, the rubber band's speeds by place, the winner's canvas and fader, and the splash.
    /// </summary>
    public static class GauntletScene
    {
        public const float RoomLength = 20f, HalfWidth = 4f;

        public static void Build()
        {
            GameObject rig = SceneParts.CameraRig(new Vector3(0f, 9f, -8f), Quaternion.Euler(30f, 0f, 0f));
            Canvas canvas = SceneParts.Canvas();
            var game = SceneParts.Round<GameManager_Gauntlet>(canvas, PlayerType.GooberController, new Vector3(-1.5f, 0.05f, 3f), new Vector3(1f, 0f, 0f), Quaternion.identity);
            GameObject go = game.gameObject;
            game.useCustomWaiting = true;
            game.ignoreGameOvertime = true;
            game.doTimerSounds = false;
            game.updateScoreTexts = false;
            game.gameCamera = rig;
            game.spawnStartPosition = SceneParts.Point(go, "Spawn Start Position", Vector3.zero, Quaternion.identity);

            SceneParts.Intro(go);

            GameObject start = Room("Start Room", 10f);
            Floor(start, 0f, 10f);
            SceneParts.Box(start, "Wall Back", new Vector3(0f, 1.5f, -0.5f), new Vector3(2f * HalfWidth, 3f, 1f));
            game.startRoomPrefab = start.GetComponent<GauntletChunk>();
            game.startRoomPrefab.target = game.startRoomPrefab.spawnPos.gameObject;
            game.chunkPrefabs.Add(HammerRoom());
            game.chunkPrefabs.Add(SpinnerRoom());
            game.chunkPrefabs.Add(PitRoom());
            game.chunkPrefabs.Add(PusherRoom());
            game.finishRoomPrefab = FinishRoom();

            game.orderSpeeds = new List<float> { 10f, 9f, 8.5f, 8f };
            game.splashVFX = SceneParts.Prop("Splash VFX");
            game.listener = new GameObject("Audio Listener").AddComponent<AudioListener>();
            game.scoresTop = SceneParts.Scores(canvas);
            game.clockMidPos = SceneParts.Child(canvas.gameObject, "Clock Mid Position", new Vector3(0f, 450f, 0f)).AddComponent<RectTransform>();
            for (int i = 0; i < 4; i++)
            {
                Slider bar = SceneParts.Child(canvas.gameObject, "Progress " + (i + 1), new Vector3(-900f, -300f + 150f * i, 0f)).AddComponent<Slider>();
                SceneParts.Image(bar.gameObject, "Marker");
                game.progressMarkers[i] = bar;
                GameObject head = SceneParts.Child(bar.gameObject, "Head", Vector3.zero);
                game.playerHeads.Add(GooberPrefab.Look(head, GooberPrefab.Model(head)));
            }
            SceneParts.PlayerCameras(game.cameras);

            game.winnerCanvas = SceneParts.Child(canvas.gameObject, "Winner Canvas", Vector3.zero);
            game.winnerText = SceneParts.Text(game.winnerCanvas, "Winner Text", Vector3.zero);
            game.fader = SceneParts.Image(game.winnerCanvas, "Fader");
            game.winnerCanvas.SetActive(false);
            game.distanceFromFace = 3f;
            game.winnerCameraOffset = new Vector3(0f, 1.5f, 0f);
            go.AddComponent<GauntletReport>().game = game;
        }

        // A room of the given length from z = 0 (its start) to z = length (its end, where the next room starts): its
        // trigger, the walls on both sides and its respawn point 2 in, a template the manager copies.
        private static GameObject Room(string name, float length)
        {
            GameObject root = SceneParts.Template(name);
            GauntletChunk chunk = root.AddComponent<GauntletChunk>();
            BoxCollider inside = root.AddComponent<BoxCollider>();
            inside.center = new Vector3(0f, 2f, length / 2f);
            inside.size = new Vector3(2f * HalfWidth, 4f, length);
            inside.isTrigger = true;
            chunk.start = SceneParts.Child(root, "Start", Vector3.zero).transform;
            chunk.end = SceneParts.Child(root, "End", new Vector3(0f, 0f, length)).transform;
            chunk.spawnPos = SceneParts.Child(root, "Spawn", new Vector3(0f, 0.05f, 2f)).transform;
            SceneParts.Box(root, "Wall Left", new Vector3(-HalfWidth - 0.5f, 1.5f, length / 2f), new Vector3(1f, 3f, length));
            SceneParts.Box(root, "Wall Right", new Vector3(HalfWidth + 0.5f, 1.5f, length / 2f), new Vector3(1f, 3f, length));
            return root;
        }

        // A room whose floor runs its whole length.
        private static GameObject FlatRoom(string name)
        {
            GameObject root = Room(name, RoomLength);
            Floor(root, 0f, RoomLength);
            return root;
        }

        private static void Floor(GameObject room, float from, float to)
        {
            SceneParts.Box(room, "Floor", new Vector3(0f, -0.5f, (from + to) / 2f), new Vector3(2f * HalfWidth, 1f, to - from));
        }

        // The hazard's boxes are enabled only near a player: the culler lists them by its editor command
        // (PreprocessColliders), run while the room's holder is active, as on a prefab asset being edited.
        private static GauntletChunk Cull(GameObject room, GameObject hazard)
        {
            GauntletProximityCuller culler = room.AddComponent<GauntletProximityCuller>();
            culler.hazards.Add(hazard);
            GameObject holder = room.transform.parent.gameObject;
            holder.SetActive(true);
            culler.Process();
            holder.SetActive(false);
            return room.GetComponent<GauntletChunk>();
        }

        // A hazard's hitting part: a trigger box with the id the manager switches on and the speed it pushes with.
        private static void Hitter(GameObject parent, string id, Vector3 position, Vector3 size)
        {
            GameObject hit = SceneParts.Child(parent, id, position);
            BoxCollider box = hit.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = true;
            hit.AddComponent<ProcessTrigger>().id = id;
            hit.AddComponent<VelocityCalculator>();
        }

        // A hammer on a pivot 5.2 above the middle of the room, swinging round across the path once every 3 s, its head
        // sweeping the floor from wall to wall.
        private static GauntletChunk HammerRoom()
        {
            GameObject room = FlatRoom("Hammer Room");
            GameObject pivot = SceneParts.Child(room, "Hammer", new Vector3(0f, 5.2f, RoomLength / 2f));
            ConstantRotate turn = pivot.AddComponent<ConstantRotate>();
            turn.axis = Vector3.forward;
            turn.speed = 120f;
            Hitter(pivot, "Hazard_Hammer", new Vector3(0f, -4.3f, 0f), new Vector3(1.6f, 1.6f, 1.6f));
            return Cull(room, pivot);
        }

        // A post in the middle of the room turning a low arm over the floor, 90 degrees a second: it is jumped.
        private static GauntletChunk SpinnerRoom()
        {
            GameObject room = FlatRoom("Spinner Room");
            GameObject spinner = SceneParts.Child(room, "Spinner", new Vector3(0f, 0f, RoomLength / 2f));
            SceneParts.Box(spinner, "Post", new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f));
            ConstantRotate turn = spinner.AddComponent<ConstantRotate>();
            turn.axis = Vector3.up;
            turn.speed = 90f;
            Hitter(spinner, "Hazard_Spinner", new Vector3(2.25f, 0.4f, 0f), new Vector3(3.5f, 0.5f, 0.5f));
            return Cull(room, spinner);
        }

        // A pit 2.5 long across the room, 6.5 in (a goober jumping from its spawn clears it), water 3 down with the
        // splash at its surface, and under it the "Respawn" volume that knocks down whoever falls in.
        private static GauntletChunk PitRoom()
        {
            GameObject room = Room("Pit Room", RoomLength);
            Floor(room, 0f, 6.5f);
            Floor(room, 9f, RoomLength);
            SceneParts.Trigger(room, "Splash", new Vector3(0f, -3f, 7.75f), new Vector3(2f * HalfWidth, 0.5f, 2.5f));
            SceneParts.Trigger(room, "Respawn", new Vector3(0f, -6f, RoomLength / 2f), new Vector3(2f * HalfWidth, 2f, RoomLength));
            return room.GetComponent<GauntletChunk>();
        }

        // A block pushing across the path from wall to wall and back every 3 s on PlatformMovement, kinematic, whose
        // touch ("Ragdoll") knocks a goober down.
        private static GauntletChunk PusherRoom()
        {
            GameObject room = FlatRoom("Pusher Room");
            float z = RoomLength / 2f;
            var xs = new[] { -HalfWidth + 1.25f, HalfWidth - 1.25f, -HalfWidth + 1.25f };
            GameObject block = SceneParts.Child(room, "Pusher", new Vector3(xs[0], 1f, z));
            PlatformMovement push = block.AddComponent<PlatformMovement>();
            for (int i = 0; i < xs.Length; i++)
            {
                MovementSequenceElement point = SceneParts.Child(room, "Pusher Point " + (i + 1), new Vector3(xs[i], 1f, z)).AddComponent<MovementSequenceElement>();
                point.time = 1.5f * i;
                push.waypoints.Add(point);
            }
            block.AddComponent<Rigidbody>().isKinematic = true;
            block.AddComponent<BoxCollider>().size = new Vector3(2.5f, 2f, 1.5f);
            block.AddComponent<ProcessCollision>().id = "Ragdoll";
            return Cull(room, block);
        }

        // The last room: its floor from 8 in to the wall at its end is the finish tile, the course's end for progress.
        private static GauntletChunk FinishRoom()
        {
            GameObject room = Room("Finish Room", 14f);
            GauntletChunk chunk = room.GetComponent<GauntletChunk>();
            Floor(room, 0f, 8f);
            SceneParts.Box(room, "Wall End", new Vector3(0f, 1.5f, 14.5f), new Vector3(2f * HalfWidth, 3f, 1f));
            GameObject tile = SceneParts.Child(room, "Finish Tile", new Vector3(0f, -0.5f, 11f));
            tile.AddComponent<BoxCollider>().size = new Vector3(2f * HalfWidth, 1f, 6f);
            tile.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Finish Tile" };
            tile.AddComponent<TargetVFX>();
            tile.AddComponent<ProcessCollision>().id = "Color_Tile_Finish";
            chunk.target = tile;
            return chunk;
        }
    }

    /// <summary>
    /// Prints the course's end for the report: the winner, the seats' deaths and the profile's experience, once the
    /// winner's camera is set up.
    /// </summary>
    public sealed class GauntletReport : MonoBehaviour
    {
        public GameManager_Gauntlet game;
        private bool reported;

        private void LateUpdate()
        {
            if (reported || !game.movedWinner) return;
            reported = true;
            int winner = game.GetWinner();
            SaveData save = SaveManager.instance.data;
            Report.Out.WriteLine("   gauntlet at {0:F1} s: {1} rooms, winner seat {2} {3}, deaths {4}; experience {5} (level {6})", GameHost.Now,
                game.numRooms, winner, PlayerManager.instance.players[winner].playerName, string.Join(", ", game.deaths), save.playerExp, save.playerLevel);
        }
    }
}
