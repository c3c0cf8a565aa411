using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// "HoleBlocker", "PinataPanic", "Speedforce" and "TargetThwack", the games of the legacy local framework: a walled
    /// floor, the camera rig and the round (SceneParts.Round) with the legacy goober (LegacyGooberPrefab), whose human
    /// seats take ControllerLogic, and each game's own parts.
    /// </summary>
    public static class LegacyScenes
    {
        // Six holes in two rows, each a root of its own: its rim and light glow (_Glow), the light plays the hole's
        // sequence, and a "Goal" trigger set in the floor under it, flush with its top. The floor is tagged: on untagged
        // ground the goober's controller stops an idle body slower than 2 (against creeping along walls), and a bot's
        // ball, whose controller stays idle while the game pushes it, would never get going.
        public static void BuildHoleBlocker()
        {
            GameManager_HoleBlocker game = Round<GameManager_HoleBlocker>();
            foreach (BoxCollider floor in Object.FindObjectsOfType<BoxCollider>())
                if (floor.name == "Floor") floor.tag = "Floor";
            game.forceScale = 40f;
            game.explosionPrefab = SceneParts.Template("Explosion");
            game.explosionPrefab.AddComponent<ScreenShaker>();
            for (int i = 0; i < 6; i++)
            {
                var hole = new GameObject("Hole " + (i + 1));
                hole.transform.position = new Vector3(-7f + 7f * (i % 3), 0f, i < 3 ? 0f : 4.5f);
                hole.AddComponent<MeshRenderer>().sharedMaterial = Glow("Hole Rim");
                GameObject light = SceneParts.Child(hole, "Light", Vector3.zero);
                light.AddComponent<MeshRenderer>().sharedMaterial = Glow("Hole Light");
                game.holes.Add(light.AddComponent<MovementSequencer>());
                GameObject goal = SceneParts.Child(hole, "Goal", new Vector3(0f, -0.26f, 0f));
                BoxCollider box = goal.AddComponent<BoxCollider>();
                box.size = new Vector3(2f, 0.52f, 2f);
                box.isTrigger = true;
                goal.AddComponent<ProcessTrigger>().id = "Goal";
                goal.AddComponent<GoalLayers>();
            }
        }

        // The seats' names and candy counts, a bat to hand each goober, and the piñata hung above head height (held in
        // place, as on its rope) with the candy it drops.
        public static void BuildPinataPanic()
        {
            GameManager_PinataPanic game = Round<GameManager_PinataPanic>();
            for (int i = 0; i < 4; i++)
            {
                game.nameLabels.Add(SceneParts.Child(game.canvas.gameObject, "Name " + (i + 1), new Vector3(-600f + 400f * i, 400f, 0f)).AddComponent<Text>());
                game.scoreLabels.Add(SceneParts.Child(game.canvas.gameObject, "Candy " + (i + 1), new Vector3(-600f + 400f * i, 350f, 0f)).AddComponent<Text>());
            }

            // The bat's reach, from the hand up over the goober's head and ahead of it, on a kinematic body of its own: it
            // rides the hand, pushing nothing and pushed by nothing.
            game.bat = SceneParts.Template("Bat");
            game.bat.AddComponent<Weapon>().weapon = "Bat";
            game.bat.AddComponent<Rigidbody>().isKinematic = true;
            BoxCollider bat = game.bat.AddComponent<BoxCollider>();
            bat.center = new Vector3(-0.48f, 1.35f, 1.37f);
            bat.size = new Vector3(0.6f, 0.3f, 1f);

            GameObject candy = SceneParts.Template("Candy");
            candy.AddComponent<Rigidbody>().mass = 0.1f;
            candy.AddComponent<SphereCollider>().radius = 0.2f;
            candy.AddComponent<Pickup>();

            var pinata = new GameObject("Pinata");
            pinata.transform.position = new Vector3(0f, 2.7f, 1f);
            pinata.AddComponent<SphereCollider>().radius = 0.5f;
            Rigidbody body = pinata.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.constraints = RigidbodyConstraints.FreezeAll;
            Pinata script = pinata.AddComponent<Pinata>();
            script.particles = SceneParts.Child(pinata, "Sparkles", Vector3.zero).AddComponent<ParticleSystem>();
            script.candy.Add(candy);
        }

        // Every seat steers by its AI controller's direction, which the game sets from a human's stick. The seats start
        // 6 apart along the back wall.
        public static void BuildSpeedforce()
        {
            GameManager_Speedforce game = Round<GameManager_Speedforce>();
            Object.DestroyImmediate(game.playerController);
            game.playerController = game.aiController;
            for (int i = 0; i < 4; i++)
                game.spawns[i].position = new Vector3(-9f + 6f * i, 0.05f, -6f);
        }

        // Ten targets in a ring around the middle of the floor, each a block that takes the colour of the goober that
        // runs into it ("Color"); the seats start in the middle, so each target can be reached straight away.
        public static void BuildTargetThwack()
        {
            GameManager_TargetThwack game = Round<GameManager_TargetThwack>();
            for (int i = 0; i < 4; i++)
                game.spawns[i].position = new Vector3(-3f + 2f * i, 0.05f, 0f);
            for (int i = 0; i < 10; i++)
            {
                var target = new GameObject("Target " + (i + 1));
                target.transform.position = Quaternion.Euler(0f, 36f * i - 18f, 0f) * new Vector3(6.5f, 0f, 0f) + new Vector3(0f, 1f, 0f);
                target.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
                target.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Target" };
                target.AddComponent<TargetVFX>();
                target.AddComponent<ProcessCollision>().id = "Color";
                game.targets.Add(target.transform);
            }
        }

        internal static T Round<T>() where T : GameManagerBase
        {
            SceneParts.Arena(new Vector3(24f, 1f, 16f));
            SceneParts.CameraRig(new Vector3(0f, 13f, -13f), Quaternion.Euler(45f, 0f, 0f));
            T game = SceneParts.Round<T>(SceneParts.Canvas(), LegacyGooberPrefab.Type, new Vector3(-4.5f, 0.05f, -5f), new Vector3(3f, 0f, 0f), Quaternion.identity);
            Object.DestroyImmediate(game.playerController);
            game.playerController = game.gameObject.AddComponent<ControllerLogic>();
            return game;
        }

        private static Material Glow(string name)
        {
            var material = new Material { name = name };
            material.SetColor("_Glow", new Color(1f, 0.85f, 0.3f, 0f));
            return material;
        }
    }

    /// <summary>
    /// The physics layers' part for a hole's goal (and the shower's triggers): a ball drops into it (a goober stands in
    /// it) with its body, not with its ragdoll's limbs or the reach of its action volume.
    /// </summary>
    public sealed class GoalLayers : MonoBehaviour
    {
        private void Start()
        {
            Collider goal = GetComponent<Collider>();
            foreach (Collider c in FindObjectsOfType<Collider>())
                if (c.gameObject.layer == GooberPrefab.RagdollLayer || c.GetComponent<OverlappingTrigger>() != null)
                    Physics.IgnoreCollision(goal, c);
        }
    }
}
