using UnityEngine;

namespace Host
{
    /// <summary>
    /// "TargetBrawl": a walled floor, the camera rig, the round (SceneParts.Round) and GameManager_TargetBrawl with its ten
    /// targets: pillars in two rows before the seats, each a blank body whose material takes its owner's colour
    /// (TargetVFX) and whose ProcessCollision ("Color") tells the game manager who ran into it.
    /// </summary>
    public static class TargetBrawlScene
    {
        public static void Build()
        {
            SceneParts.Arena(new Vector3(24f, 1f, 16f));
            SceneParts.CameraRig(new Vector3(0f, 13f, -13f), Quaternion.Euler(45f, 0f, 0f));
            GameManager_TargetBrawl game = SceneParts.Round<GameManager_TargetBrawl>(SceneParts.Canvas(), PlayerType.GooberController, new Vector3(-4.5f, 0.05f, -4f), new Vector3(3f, 0f, 0f), Quaternion.Euler(0f, 180f, 0f));

            var row = new GameObject("Targets");
            for (int i = 0; i < 10; i++)
            {
                GameObject target = SceneParts.Child(row, "Target " + (i + 1), new Vector3(-8f + 4f * (i % 5), 1f, i < 5 ? 2f : 6f));
                target.AddComponent<BoxCollider>().size = new Vector3(1.2f, 2f, 1.2f);
                target.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Target" };
                target.AddComponent<ProcessCollision>().id = "Color";
                game.targets.Add(target.AddComponent<TargetVFX>());
            }
        }
    }
}
