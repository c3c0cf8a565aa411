using UnityEngine;

namespace Host
{
    /// <summary>
    /// "Skeeball", the prototype no menu loads (started with --scene Skeeball): a lane 16 wide and 40 long between walls,
    /// the camera rig looking down it from its near end, and the round (SceneParts.Round) of bubble balls across the near
    /// end with GameManager_Skeeball, whose gravity pulls them down the lane (+z). The game's Start has the server create
    /// every enabled seat's ball itself, so the scene clears createPlayersOnStart, as the base would create the local seats'
    /// balls a second time.
    /// </summary>
    public static class SkeeballScene
    {
        public static void Build()
        {
            SceneParts.Arena(new Vector3(16f, 1f, 40f));
            SceneParts.CameraRig(new Vector3(0f, 14f, -30f), Quaternion.Euler(30f, 0f, 0f));
            GameManager_Skeeball game = SceneParts.Round<GameManager_Skeeball>(SceneParts.Canvas(), PlayerType.GooberBubble,
                new Vector3(-6f, BubblePrefab.Radius, -16f), new Vector3(4f, 0f, 0f), Quaternion.identity);
            game.createPlayersOnStart = false;
        }
    }
}
