using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "PaintBalls": a floating floor with open edges (a ball that rolls off falls, and below −15 is put back at its spawn),
    /// the camera rig, the round of bubble balls (SceneParts.Round) along the front edge, and GameManager_PaintBalls with
    /// its nine targets in a grid on the floor, each a pad whose renderer takes its owner's colour (TargetVFX), the
    /// floor's centre and the explosion of two balls meeting.
    /// </summary>
    public static class PaintBallsScene
    {
        public static void Build()
        {
            SceneParts.Platform(new Vector3(32f, 1f, 32f));
            SceneParts.CameraRig(new Vector3(0f, 30f, -28f), Quaternion.Euler(50f, 0f, 0f));
            var game = SceneParts.Round<GameManager_PaintBalls>(SceneParts.Canvas(), PlayerType.GooberBubble,
                new Vector3(-9f, BubblePrefab.Radius, -13f), new Vector3(6f, 0f, 0f), Quaternion.identity);
            GameObject go = game.gameObject;

            game.center = SceneParts.Point(go, "Center", Vector3.zero, Quaternion.identity);
            game.targets = new List<TargetVFX>();
            for (int z = -1; z <= 1; z++)
                for (int x = -1; x <= 1; x++)
                {
                    GameObject pad = SceneParts.Child(go, "Target " + (game.targets.Count + 1), Vector3.zero);
                    pad.transform.position = new Vector3(9f * x, 0f, 9f * z);
                    MeshRenderer r = pad.AddComponent<MeshRenderer>();
                    r.sharedMaterial = new Material { name = "Target" };
                    TargetVFX target = pad.AddComponent<TargetVFX>();
                    target.r = r;
                    game.targets.Add(target);
                }

            game.explosionPrefab = SceneParts.Explosion();
        }
    }
}
