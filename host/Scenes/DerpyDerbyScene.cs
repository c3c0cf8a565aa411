using UnityEngine;

namespace Host
{
    /// <summary>
    /// "DerpyDerby": a walled floor, the camera rig and the round (SceneParts.Round) of goobers with
    /// GameManager_DerpyDerby, which makes them get up faster and start and stop slower. Nothing in the game scores and
    /// its RunAI does nothing, so the bots stand where they spawn; the round ends at its time limit.
    /// </summary>
    public static class DerpyDerbyScene
    {
        public static void Build()
        {
            SceneParts.Arena(new Vector3(24f, 1f, 16f));
            SceneParts.CameraRig(new Vector3(0f, 13f, -13f), Quaternion.Euler(45f, 0f, 0f));
            SceneParts.Round<GameManager_DerpyDerby>(SceneParts.Canvas(), PlayerType.GooberController, new Vector3(-4.5f, 0.05f, -4f), new Vector3(3f, 0f, 0f), Quaternion.Euler(0f, 180f, 0f));
        }
    }
}
