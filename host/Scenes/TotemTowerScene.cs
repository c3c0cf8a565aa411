using UnityEngine;

namespace Host
{
    /// <summary>
    /// "TotemTower": a walled floor with four hammer goobers in a row, each facing the spot 3 units ahead where its totem
    /// stack stands ("Totem Spawn 1..4"), the camera well back to see the stacks, and the bots' time between presses by
    /// difficulty (aiCurve: 0.35 s at 0 down to 0.12 s at 1).
    /// </summary>
    public static class TotemTowerScene
    {
        public static void Build()
        {
            SceneParts.Arena(new Vector3(24f, 1f, 16f));
            SceneParts.CameraRig(new Vector3(0f, 14f, -26f), Quaternion.Euler(20f, 0f, 0f));
            GameManager_TotemTower game = SceneParts.Round<GameManager_TotemTower>(SceneParts.Canvas(), PlayerType.GooberTotem,
                new Vector3(-6f, 0.05f, -3f), new Vector3(4f, 0f, 0f), Quaternion.identity);
            for (int i = 0; i < 4; i++)
                game.totemSpawns[i] = SceneParts.Point(game.gameObject, "Totem Spawn " + (i + 1), new Vector3(-6f + 4f * i, 0f, 0f), Quaternion.identity);
            game.aiCurve = SceneParts.Line(0f, 0.35f, 1f, 0.12f);
        }
    }
}
