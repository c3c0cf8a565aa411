using UnityEngine;

namespace Host
{
    /// <summary>
    /// "BubbleBumper": a walled floor, the camera rig, the round (SceneParts.Round) of bubble balls in a row across the
    /// middle with GameManager_BubbleBumper, and eight collectables (Goober Grab's) lying in two rows, one before and one
    /// behind the spawns, for the bubbles to pick up.
    /// </summary>
    public static class BubbleBumperScene
    {
        public static void Build()
        {
            SceneParts.Arena(new Vector3(28f, 1f, 28f));
            SceneParts.CameraRig(new Vector3(0f, 26f, -24f), Quaternion.Euler(50f, 0f, 0f));
            SceneParts.Round<GameManager_BubbleBumper>(SceneParts.Canvas(), PlayerType.GooberBubble,
                new Vector3(-9f, BubblePrefab.Radius, 0f), new Vector3(6f, 0f, 0f), Quaternion.identity);
            for (int x = -9; x <= 9; x += 6)
            {
                CollectablePrefab.Place(new Vector3(x, 0.25f, -8f));
                CollectablePrefab.Place(new Vector3(x, 0.25f, 8f));
            }
        }
    }
}
