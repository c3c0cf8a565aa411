using UnityEngine;

namespace Host
{
    /// <summary>
    /// "Fingerguns": a floor whose top is at y = −6, the seats' fingerguns goobers in a row on it facing the wall of
    /// targets 22 ahead, where their crosshairs move (x −8..8, y −6..6 at z = 22), the camera behind them looking at the
    /// wall, the round (SceneParts.Round) and GameManager_Fingerguns with its fifteen targets: 2 by 2 pads in five columns
    /// and three rows, each a TargetVFX whose renderer takes the colour of the seat that hit it last.
    /// </summary>
    public static class FingergunsScene
    {
        public static void Build()
        {
            SceneParts.Platform("Floor", new Vector3(0f, -6f, 11f), new Vector3(24f, 1f, 30f));
            SceneParts.CameraRig(new Vector3(0f, -2f, -14f), Quaternion.identity);
            var game = SceneParts.Round<GameManager_Fingerguns>(SceneParts.Canvas(), PlayerType.GooberFingerguns,
                new Vector3(-4.5f, -5.95f, 0f), new Vector3(3f, 0f, 0f), Quaternion.identity);

            GameObject wall = SceneParts.Child(game.gameObject, "Targets", new Vector3(0f, 0f, 22f));
            for (int y = 1; y >= -1; y--)
                for (int x = -2; x <= 2; x++)
                {
                    GameObject pad = SceneParts.Child(wall, "Target " + (game.targets.Count + 1), new Vector3(3f * x, 3f * y, 0f));
                    pad.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.5f);
                    MeshRenderer r = pad.AddComponent<MeshRenderer>();
                    r.sharedMaterial = new Material { name = "Target" };
                    TargetVFX target = pad.AddComponent<TargetVFX>();
                    target.r = r;
                    target.index = game.targets.Count;
                    game.targets.Add(target);
                }
        }
    }
}
