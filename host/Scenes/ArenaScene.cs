using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "Arena", the first-person brawl no menu loads (started with --scene Arena): a walled floor 24 square, the round
    /// (SceneParts.Round) with GameManager_Arena and its first-person goobers (ArenaGooberPrefab), every seat, bots too,
    /// on ControllerPlayerFPS (the bots' pads stay idle, so they stand), with use-item on Y. The game creates the seats
    /// itself, so the scene clears createPlayersOnStart; it ends the round its own way (the winner's A loads the menu),
    /// so the base's score hand-off is off (ignoreGameOvertime); the downed respawn at the respawn farthest from the
    /// others. Seat 0 starts in the snowball pickup with seat 1 just ahead of it, the hammer pickup lies to its left
    /// and the fire pickup to its right, each with a seat ahead, the health pickup and the spikes behind the fire, the
    /// bomb pickup just ahead of the south-east respawn. Seven cameras: 0 the full-screen one (the main camera, looking up the floor
    /// from behind seat 0, which the throws follow, and the winner's view), 1-6 the split-screen views.
    /// </summary>
    public static class ArenaScene
    {
        public static void Build()
        {
            SceneParts.Arena(new Vector3(24f, 1f, 24f));
            Canvas canvas = SceneParts.Canvas();
            GameManager_Arena game = SceneParts.Round<GameManager_Arena>(canvas, LegacyGooberPrefab.Type, Vector3.zero, Vector3.zero, Quaternion.identity);
            ArenaGooberPrefab.Swap(game.gameObject);
            game.gameObject.AddComponent<ArenaReport>();
            Vector3[] seats = { new Vector3(0f, 0.05f, -6f), new Vector3(0.6f, 0.05f, -4.6f), new Vector3(-4f, 0.05f, -4.6f), new Vector3(5.2f, 0.05f, -4.6f) };
            for (int i = 0; i < 4; i++)
            {
                game.spawns[i].position = seats[i];
                game.respawns.Add(SceneParts.Point(game.gameObject, "Arena Respawn " + (i + 1), new Vector3(i % 2 == 0 ? -9f : 9f, 0.05f, i < 2 ? -9f : 9f), Quaternion.identity));
            }
            Object.DestroyImmediate(game.playerController);
            Object.DestroyImmediate(game.aiController);
            ControllerPlayerFPS controller = game.gameObject.AddComponent<ControllerPlayerFPS>();
            controller.enableUseItem = true;
            game.playerController = game.aiController = controller;
            game.createPlayersOnStart = false;
            game.ignoreGameOvertime = true;
            game.respawnPlayers = true;
            game.useAi = true;

            for (int i = 0; i < 7; i++)
            {
                GameObject view = i == 0 ? SceneParts.CameraRig(new Vector3(0f, 4f, -16f), Quaternion.Euler(10f, 0f, 0f)).transform.GetChild(0).gameObject : new GameObject("Camera " + i);
                if (i > 0) view.AddComponent<Camera>();
                view.AddComponent<DeathScreenEffect>().effect = new Material { name = "Death Screen " + i };
                view.AddComponent<ScreenTint>().effect = new Material { name = "Tint " + i };
                CameraFollower follower = view.AddComponent<CameraFollower>();
                follower.canvas = SceneParts.Child(view, "Canvas", Vector3.zero).AddComponent<Canvas>();
                follower.canvas.gameObject.SetActive(false);
                view.SetActive(i == 0);
                game.cameras.Add(follower);
            }

            game.clockTop = SceneParts.Image(canvas.gameObject, "Clock Top");
            SceneParts.Child(game.clockTop.gameObject, "Face", Vector3.zero);
            SceneParts.Child(game.clockTop.gameObject, "Hand", Vector3.zero);
            SceneParts.Text(game.clockTop.gameObject, "Time", Vector3.zero);
            game.clockTop.gameObject.SetActive(false);
            game.scoresTop = SceneParts.Scores(canvas);
            game.scoresTop.gameObject.SetActive(false);
            game.winnerCanvas = SceneParts.Child(canvas.gameObject, "Winner", Vector3.zero);
            game.winnerText = SceneParts.Text(game.winnerCanvas, "Winner Name", Vector3.zero);
            game.winnerCanvas.SetActive(false);
            game.fader = SceneParts.Image(canvas.gameObject, "Fader");
            game.winnerPos = SceneParts.Point(game.gameObject, "Winner Position", new Vector3(0f, 0.05f, 0f), Quaternion.identity);
            game.winnerCameraOffset = new Vector3(0f, 1.5f, 0f);
            game.distanceFromFace = -2f;

            // The fire a seat drops: its flames, and the burning patches left where it stands, each alight for 2 s.
            game.firePrefab = SceneParts.Template("Fire");
            game.firePrefab.AddComponent<ParticleSystem>();
            game.firePrefab.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Fire" };
            game.fireColliderPrefab = SceneParts.Template("Fire Patch");
            BoxCollider patch = game.fireColliderPrefab.AddComponent<BoxCollider>();
            patch.size = new Vector3(3.5f, 1.5f, 3.5f);
            patch.isTrigger = true;
            game.fireColliderPrefab.AddComponent<Owner>();
            game.fireColliderPrefab.AddComponent<ProcessTrigger>().id = "Hazard_Fire";
            game.fireColliderPrefab.AddComponent<DestroyAfterTime>();

            game.snowballPrefab = Thrown("Snowball", 0.08f);
            game.snowballPrefab.AddComponent<Projectile>();
            game.bombPrefab = Thrown("Bomb", 0.15f);
            game.bombPrefab.AddComponent<ProjectileBase>();
            game.bombPrefab.AddComponent<Bomb>().explosionPrefab = SceneParts.Explosion();

            // The hammer: its reach ahead of the hand, two levels under the Weapon (where the game looks for its
            // wielder), dead until a swing starts.
            game.hammerPrefab = SceneParts.Template("Hammer");
            game.hammerPrefab.AddComponent<Weapon>().weapon = "Hammer";
            game.hammerPrefab.AddComponent<Rigidbody>().isKinematic = true;
            GameObject head = SceneParts.Child(SceneParts.Child(game.hammerPrefab, "Handle", Vector3.zero), "Head", new Vector3(-0.5f, 0.4f, 1.2f));
            BoxCollider reach = head.AddComponent<BoxCollider>();
            reach.size = new Vector3(1f, 1.2f, 1.2f);
            reach.isTrigger = true;
            reach.enabled = false;
            head.AddComponent<VelocityCalculator>();
            head.AddComponent<ProcessTrigger>().id = "Hammer";

            Pickup(game, "Pickup_Snowball", new Vector3(0f, 1f, -6f));
            Pickup(game, "Pickup_Hammer", new Vector3(-4.6f, 1f, -6f));
            Pickup(game, "Pickup_Fire", new Vector3(4.6f, 1f, -6f));
            Pickup(game, "Pickup_Health", new Vector3(4.6f, 1f, -8.2f)).AddComponent<HealthModel>().models = new List<GameObject>
            {
                new GameObject("Full Health"), new GameObject("Used Health")
            };
            Pickup(game, "Pickup_Bomb", new Vector3(9f, 1f, -6.5f));
            SceneParts.Trigger(game.gameObject, "Hazard_Spikes", new Vector3(4.6f, 0.5f, -10.2f), new Vector3(3f, 1f, 1.5f)).AddComponent<GoalLayers>();
        }

        // Prints the winner the game shows, and the seats' scores, once its winner's screen is up.
        private sealed class ArenaReport : MonoBehaviour
        {
            private bool printed;

            private void Update()
            {
                var game = GetComponent<GameManager_Arena>();
                if (printed || !game.doneGameOverSetup) return;
                printed = true;
                Report.Out.WriteLine("   arena winner at {0:F1} s: seat {1} {2}, scores {3}", GameHost.Now, game.GetWinner(), game.winnerText.text,
                    string.Join(", ", game.scores));
            }
        }

        // A pickup: a trigger the goobers walk into, met by a goober's body, not its ragdoll's limbs or its action volume.
        private static GameObject Pickup(GameManager_Arena game, string id, Vector3 position)
        {
            GameObject pickup = SceneParts.Trigger(game.gameObject, id, position, new Vector3(2f, 2f, 2f));
            pickup.AddComponent<GoalLayers>();
            return pickup;
        }

        // A ball thrown from the hand, which tells the game what it hits.
        private static GameObject Thrown(string name, float radius)
        {
            GameObject ball = SceneParts.Template(name);
            ball.AddComponent<Rigidbody>().mass = 0.2f;
            ball.AddComponent<SphereCollider>().radius = radius;
            ball.AddComponent<ProcessCollision>().id = name;
            return ball;
        }
    }
}
