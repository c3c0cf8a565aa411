using UnityEngine;

namespace Host
{
    /// <summary>
    /// "Faceball": a walled floor round the spot where the server puts the ball (0, 1.24, −13.75), the camera rig, the
    /// round (SceneParts.Round) of faced bubbles in a row across the floor, and GameManager_Faceball with the explosion
    /// of a bubble meeting a bubble or the ball.
    /// </summary>
    public static class FaceballScene
    {
        public static void Build()
        {
            SceneParts.Arena(new Vector3(32f, 1f, 40f));
            SceneParts.CameraRig(new Vector3(0f, 30f, -34f), Quaternion.Euler(50f, 0f, 0f));
            var game = SceneParts.Round<GameManager_Faceball>(SceneParts.Canvas(), PlayerType.GooberBubbleFace,
                new Vector3(-9f, BubblePrefab.Radius, -4f), new Vector3(6f, 0f, 0f), Quaternion.identity);
            game.explosionPrefab = SceneParts.Explosion();
        }
    }
}
