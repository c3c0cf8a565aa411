using UnityEngine;

namespace Host
{
    /// <summary>
    /// "SwimmingRace": a side-on course of water between the seabed (y = 0) and the surface (y = 12), 250 units long in x,
    /// seen by a camera looking along +z whose rig the manager scrolls right. On the rig ride the octopus whose face the
    /// server changes and the kill zone (ProcessTrigger "Ragdoll") across the water just behind the screen's left edge.
    /// The swimmers start one above another at x = 0 under the camera; the round lasts the 22.5 s the camera takes over the
    /// 225 units the score is measured on.
    /// </summary>
    public static class SwimmingRaceScene
    {
        // How far behind the camera the kill zone's front edge stands.
        public const float KillZoneBehind = 12f;

        public static void Build()
        {
            var ground = new GameObject("Water");
            SceneParts.Child(ground, "Seabed", new Vector3(115f, -0.5f, 0f)).AddComponent<BoxCollider>().size = new Vector3(250f, 1f, 10f);
            SceneParts.Child(ground, "Surface", new Vector3(115f, 12.5f, 0f)).AddComponent<BoxCollider>().size = new Vector3(250f, 1f, 10f);

            GameObject rig = SceneParts.CameraRig(new Vector3(0f, 6f, -20f), Quaternion.identity);
            GameObject kill = SceneParts.Child(rig, "Kill Zone", new Vector3(-KillZoneBehind - 1f, 0f, 20f));
            BoxCollider zone = kill.AddComponent<BoxCollider>();
            zone.size = new Vector3(2f, 20f, 10f);
            zone.isTrigger = true;
            kill.AddComponent<ProcessTrigger>().id = "Ragdoll";

            GameManager_SwimmingRace game = SceneParts.Round<GameManager_SwimmingRace>(SceneParts.Canvas(), PlayerType.GooberSwimming,
                new Vector3(0f, 1f, 0f), new Vector3(0f, 2.5f, 0f), Quaternion.Euler(0f, 90f, 0f));
            game.timeLimit = 22.5f;
            game.octopusFaceAnim = SceneParts.Child(rig, "Octopus", new Vector3(8f, 3f, 22f)).AddComponent<Animator>();
            game.explosionPrefab = SceneParts.Prop("Explosion");
        }
    }
}
