using UnityEngine;

namespace Host
{
    /// <summary>
    /// "Spleef": a floor of 8 by 8 crumbling blocks (DisappearingBlock, ProcessCollision "Block", 2 units square, their
    /// tops at y = 0) over an open drop, the camera rig, the round (SceneParts.Round) with a seat's spawn on each of four
    /// blocks, and GameManager_Spleef with the blocks, the heads' drop height and size range, the crosshairs' speed and
    /// the explosion a head makes on a goober.
    /// </summary>
    public static class SpleefScene
    {
        public static void Build()
        {
            SceneParts.CameraRig(new Vector3(0f, 16f, -15f), Quaternion.Euler(50f, 0f, 0f));
            GameManager_Spleef game = SceneParts.Round<GameManager_Spleef>(SceneParts.Canvas(), PlayerType.GooberController, new Vector3(-5f, 0.05f, -1f), new Vector3(4f, 0f, 0f), Quaternion.Euler(0f, 180f, 0f));

            foreach (GameObject block in SceneParts.Blocks(8))
            {
                block.AddComponent<ProcessCollision>().id = "Block";
                DisappearingBlock crumble = block.AddComponent<DisappearingBlock>();
                crumble.stepTime = 1f;
                game.blocks.Add(crumble);
            }

            game.headHeight = 12f;
            game.headScale = new Vector2(1.5f, 2.5f);
            game.crosshairsSpeed = 8f;
            game.explosionPrefab = SceneParts.Prop("Explosion");
        }
    }
}
