using UnityEngine;

namespace Host
{
    /// <summary>
    /// "Dungeons", the round no menu loads (started with --scene Dungeons): the legacy games' walled floor and round
    /// (LegacyScenes.Round) with GameManager_Dungeons, whose camera sits 13 up and 13 behind the average of the four
    /// goobers' hips, looking at it.
    /// </summary>
    public static class DungeonsScene
    {
        public static void Build()
        {
            GameManager_Dungeons game = LegacyScenes.Round<GameManager_Dungeons>();
            game.camOffset = new Vector3(0f, 13f, -13f);
        }
    }
}
