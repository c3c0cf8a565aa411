using UnityEngine;

namespace Host
{
    /// <summary>
    /// "RollCall": a walled floor, the camera rig and the round (SceneParts.Round) of thinking goobers in a row facing the
    /// camera, with GameManager_RollCall, whose start waits for every seat to confirm the server's seed. The thinking
    /// goober's buttons: A (jump) shows or hides the guess, B (pickup) steps it up and X (punch) down.
    /// </summary>
    public static class RollCallScene
    {
        public static void Build()
        {
            SceneParts.Arena(new Vector3(24f, 1f, 16f));
            SceneParts.CameraRig(new Vector3(0f, 8f, -14f), Quaternion.Euler(20f, 0f, 0f));
            var game = SceneParts.Round<GameManager_RollCall>(SceneParts.Canvas(), PlayerType.GooberThinking,
                new Vector3(-4.5f, 0.05f, 0f), new Vector3(3f, 0f, 0f), Quaternion.Euler(0f, 180f, 0f));
            game.useCustomWaiting = true;
            game.playerController.enablePickupObject = true;
            game.playerController.pickupObject = ControllerLogicBase.Button.B;
        }
    }
}
