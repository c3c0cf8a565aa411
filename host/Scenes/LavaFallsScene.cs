using UnityEngine;

namespace Host
{
    /// <summary>
    /// "LavaFalls": a floor of 7 by 7 blocks (SceneParts.Blocks, as Spleef's) over the lava, an open drop where a goober below
    /// y = −7 dies, each block held by a kinematic body until it is dropped; the camera rig, the round (SceneParts.Round)
    /// with the seats' spawns in a row across the middle, and GameManager_LavaFalls with the blocks, the heads' drop
    /// height and the crosshairs' speed.
    /// </summary>
    public static class LavaFallsScene
    {
        public static void Build()
        {
            SceneParts.CameraRig(new Vector3(0f, 16f, -15f), Quaternion.Euler(50f, 0f, 0f));
            var game = SceneParts.Round<GameManager_LavaFalls>(SceneParts.Canvas(), PlayerType.GooberController, new Vector3(-6f, 0.05f, 0f), new Vector3(4f, 0f, 0f), Quaternion.Euler(0f, 180f, 0f));
            foreach (GameObject block in SceneParts.Blocks(7))
            {
                Rigidbody body = block.AddComponent<Rigidbody>();
                body.isKinematic = true;
                body.useGravity = false;
                game.blocks.Add(block);
            }
            game.headHeight = 12f;
            game.crosshairsSpeed = 8f;
        }
    }
}
