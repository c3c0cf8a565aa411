using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "ZombieBrawl": the walled floor, the camera rig and the round (SceneParts.Round), with B to pick up and drop. The
    /// server drops a brain (brainSpawn) on the serving table for each zombie that wakes. The seven zombies stand in a
    /// row along the back wall, "Zombie 1..7" from west to east, facing the table, each with its spotlight (off until it
    /// wakes), its mouth (ZombieEating.eatingAttach) and head animator, and in front of it the trigger "Zombie_0..6"
    /// that feeds it what falls in. "AIJump" is around the table. The seats stand between the table and the zombies,
    /// seat 0 in line with both.
    /// </summary>
    public static class ZombieBrawlScene
    {
        public static void Build()
        {
            SceneParts.Arena(new Vector3(24f, 1f, 16f));
            SceneParts.CameraRig(new Vector3(0f, 13f, -13f), Quaternion.Euler(45f, 0f, 0f));
            var game = SceneParts.Round<GameManager_ZombieBrawl>(SceneParts.Canvas(), PlayerType.GooberController, new Vector3(0f, 0.05f, 2f), new Vector3(3f, 0f, 0f), Quaternion.identity);
            GameObject go = game.gameObject;
            game.playerController.enablePickupObject = true;
            game.playerController.pickupObject = ControllerLogicBase.Button.B;
            // A bot's speed is 50% of the goober's for the weakest, 70% for the strongest.
            game.aiCurve = SceneParts.Line(0f, 0f, 1f, 1f);

            SceneParts.Child(go, "Table", new Vector3(0f, 0.4f, -1f)).AddComponent<BoxCollider>().size = new Vector3(1.2f, 0.8f, 1.2f);
            game.brainSpawn = SceneParts.Point(go, "Brain Spawn", new Vector3(0f, 2f, -1f), Quaternion.identity);
            SceneParts.Trigger(go, "AIJump", new Vector3(0f, 1f, -1f), new Vector3(3f, 2f, 3f));

            for (int k = 0; k < 7; k++)
            {
                float x = -9f + 3f * k;
                GameObject zombie = SceneParts.Child(go, "Zombie " + (k + 1), Vector3.zero);
                zombie.transform.position = new Vector3(x, 0f, 6.5f);
                zombie.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                BoxCollider body = zombie.AddComponent<BoxCollider>();
                body.center = new Vector3(0f, 1f, 0f);
                body.size = new Vector3(1.2f, 2f, 1f);
                ZombieEating eating = zombie.AddComponent<ZombieEating>();
                eating.eatingAttach = SceneParts.Child(zombie, "Mouth", new Vector3(0f, 1.6f, 0.5f));
                eating.headAnim = SceneParts.Child(zombie, "Head", new Vector3(0f, 1.8f, 0f)).AddComponent<Animator>();
                game.zombies.Add(zombie);

                GameObject light = SceneParts.Child(zombie, "Spotlight", new Vector3(0f, 5f, 0f));
                game.spotlights.Add(light.AddComponent<Light>());
                light.SetActive(false);

                GameObject mouth = SceneParts.Child(go, "Zombie_" + k, Vector3.zero);
                mouth.transform.position = new Vector3(x, 1f, 5.2f);
                SphereCollider reach = mouth.AddComponent<SphereCollider>();
                reach.radius = 1.2f;
                reach.isTrigger = true;
                mouth.AddComponent<ProcessTrigger>().id = "Zombie_" + k;
            }
        }
    }
}
