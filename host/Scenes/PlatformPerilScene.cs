using UnityEngine;

namespace Host
{
    /// <summary>
    /// "PlatformPeril": a walled floor with platforms to jump between (four low ones in a row behind the spawns, a high
    /// one behind them), the camera rig and the round (SceneParts.Round) with GameManager_PlatformPeril. Its goobers fall
    /// by their own gravity (SetupPlayer turns the body's off), jump nine times as hard as the prefab's scale and
    /// ground-pound in the air. Nothing in the scene scores. The bots have no behaviour tree here (the manager's
    /// behaviourTree asset is not part of the code) and its RunAI is empty, so they stand where they spawn.
    /// </summary>
    public static class PlatformPerilScene
    {
        public static void Build()
        {
            SceneParts.Arena(new Vector3(24f, 1f, 16f));
            SceneParts.CameraRig(new Vector3(0f, 16f, -16f), Quaternion.Euler(45f, 0f, 0f));
            SceneParts.Round<GameManager_PlatformPeril>(SceneParts.Canvas(), PlayerType.GooberController, new Vector3(-4.5f, 0.05f, -4f), new Vector3(3f, 0f, 0f), Quaternion.Euler(0f, 180f, 0f));
            for (int i = 0; i < 4; i++)
                SceneParts.Platform("Platform " + (i + 1), new Vector3(-4.5f + 3f * i, 2f, 0f), new Vector3(2.5f, 1f, 2.5f));
            SceneParts.Platform("Platform Top", new Vector3(0f, 5f, 4f), new Vector3(6f, 1f, 3f));
        }
    }
}
