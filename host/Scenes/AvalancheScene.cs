using UnityEngine;

namespace Host
{
    /// <summary>
    /// "Avalanche": a mountainside of ledges stepping down away from the camera (each 4 lower and 2 further on than the
    /// one before, 20 wide, the first deep enough for the four spawns) to a walled valley 460 down, the camera rig and the
    /// round (SceneParts.Round) with GameManager_Avalanche. The game moves the rig down at cameraSpeed (10 a second, 450
    /// over the round's 45 s); under it hangs the avalanche, a trigger ("Ragdoll") over the whole mountainside whose
    /// underside stays 6 above the rig (18 above the spawns at the start), which downs whoever it reaches. The AI's
    /// targets are one a ledge, just past its edge and a little below its top, so a bot that reaches one has stepped off;
    /// the weaker the bot, the more often it drops its target (aiCurve 0.3 at difficulty 0, 0.05 at 1).
    /// </summary>
    public static class AvalancheScene
    {
        private const int Ledges = 115;
        private const float Drop = 4f, Depth = 2f;

        public static void Build()
        {
            GameObject rig = SceneParts.CameraRig(new Vector3(0f, 12f, -12f), Quaternion.Euler(40f, 0f, 0f));
            float length = Ledges * Depth;
            Transform avalanche = SceneParts.Point(rig, "Avalanche", new Vector3(0f, 118f, length / 2f), Quaternion.identity);
            BoxCollider snow = avalanche.gameObject.AddComponent<BoxCollider>();
            snow.size = new Vector3(40f, 200f, length + 100f);
            snow.isTrigger = true;
            avalanche.gameObject.AddComponent<ProcessTrigger>().id = "Ragdoll";

            GameManager_Avalanche game = SceneParts.Round<GameManager_Avalanche>(SceneParts.Canvas(), PlayerType.GooberController, new Vector3(-4.5f, 0.05f, -2f), new Vector3(3f, 0f, 0f), Quaternion.identity);
            game.aiCurve = SceneParts.Line(0f, 0.3f, 1f, 0.05f);
            var mountain = new GameObject("Mountainside");
            SceneParts.Platform("Ledge 0", new Vector3(0f, 0f, -3.5f), new Vector3(20f, Drop, 7f)).transform.SetParent(mountain.transform, true);
            for (int k = 0; k < Ledges; k++)
            {
                if (k > 0)
                    SceneParts.Platform("Ledge " + k, new Vector3(0f, -Drop * k, Depth * (k - 0.5f)), new Vector3(20f, Drop, Depth)).transform.SetParent(mountain.transform, true);
                game.targets.Add(SceneParts.Point(game.gameObject, "Target " + k, new Vector3(0f, -Drop * k - 0.5f, Depth * k + 0.5f), Quaternion.identity));
            }
            SceneParts.Platform("Valley", new Vector3(0f, -Drop * Ledges, length + 20f), new Vector3(20f, Drop, 40f)).transform.SetParent(mountain.transform, true);
            SceneParts.Platform("Valley End", new Vector3(0f, 4f - Drop * Ledges, length + 40.5f), new Vector3(20f, 4f, 1f)).transform.SetParent(mountain.transform, true);
        }
    }
}
