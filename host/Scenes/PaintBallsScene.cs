using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "PaintBalls": a floating floor with open edges (a ball that rolls off falls, and below −15 is put back at its spawn),
    /// the camera rig, the round of bubble balls along the front edge, the floor's centre and the explosion of two balls
    /// meeting (Round, which the bumper-ball games share), and GameManager_PaintBalls with its nine targets in a grid on
    /// the floor, each a pad whose renderer takes its owner's colour (TargetVFX).
    /// </summary>
    public static class PaintBallsScene
    {
        public static void Build()
        {
            var game = Round<GameManager_PaintBalls>(32f, new Vector3(-9f, BubblePrefab.Radius, -13f), out Transform center, out GameObject explosion);
            game.center = center;
            game.explosionPrefab = explosion;
            GameObject go = game.gameObject;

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
        }

        // The ball games' round: a size by size floor with open edges, the camera rig, the round of bubble balls
        // (SceneParts.Round) in a row from firstSpawn, 6 apart, the floor's centre and the explosion of two balls meeting:
        // a blank burst that shakes the screen as the game sets it (the parked one shakes nothing).
        internal static T Round<T>(float size, Vector3 firstSpawn, out Transform center, out GameObject explosion) where T : GameManagerBase
        {
            SceneParts.Platform(new Vector3(size, 1f, size));
            SceneParts.CameraRig(new Vector3(0f, 30f, -28f), Quaternion.Euler(50f, 0f, 0f));
            var game = SceneParts.Round<T>(SceneParts.Canvas(), PlayerType.GooberBubble, firstSpawn, new Vector3(6f, 0f, 0f), Quaternion.identity);
            center = SceneParts.Point(game.gameObject, "Center", Vector3.zero, Quaternion.identity);
            explosion = SceneParts.Prop("Explosion");
            explosion.AddComponent<ScreenShaker>().intensity = 0f;
            return game;
        }
    }
}
