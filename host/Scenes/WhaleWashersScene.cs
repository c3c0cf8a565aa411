using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "WhaleWashers": a walled floor, the camera rig, the seats along the south wall, and the two water jets: upright
    /// triggers (radius 1.5, 4 high) with their OverlappingTrigger and spray, which the server steers around the centre
    /// (the world's origin, as the jets' slerp turns about it) up to 4.5 units out, the second mirroring the first, at
    /// 2 units a second at the start of the round up to 4 at its end. The bots walk between points over the jets' ground
    /// and the arena's corners; each seat gets a dirt effect that follows its score.
    /// </summary>
    public static class WhaleWashersScene
    {
        public static void Build()
        {
            SceneParts.Arena(new Vector3(24f, 1f, 16f));
            SceneParts.CameraRig(new Vector3(0f, 13f, -13f), Quaternion.Euler(45f, 0f, 0f));
            GameManager_WhaleWashers game = SceneParts.Round<GameManager_WhaleWashers>(SceneParts.Canvas(), PlayerType.GooberController,
                new Vector3(-4.5f, 0.05f, -7f), new Vector3(3f, 0f, 0f), Quaternion.identity);
            GameObject go = game.gameObject;

            game.center = SceneParts.Point(go, "Center", Vector3.zero, Quaternion.identity);
            game.waterTransform = Jet(go, "Water Jet 1", new Vector3(3f, 0f, 0f), game.sprayParticles);
            game.waterTransform2 = Jet(go, "Water Jet 2", new Vector3(-3f, 0f, 0f), game.sprayParticles2);
            game.waterTrigger2 = game.waterTransform2.GetComponent<OverlappingTrigger>();
            game.maxRadius = 4.5f;
            game.waterSpeed = SceneParts.Line(0f, 20f, game.timeLimit, 40f);
            game.particlesScoreCurve = SceneParts.Line(0f, 0f, 1000f, 30f);
            GameObject dirt = SceneParts.Prop("Dirt");
            dirt.AddComponent<ParticleSystem>();
            game.dirtPrefab = dirt;

            game.randomTransforms = new List<Transform>();
            for (int i = 0; i < 9; i++)
                game.randomTransforms.Add(SceneParts.Point(go, "Random Point " + (i + 1), new Vector3(-3f + 3f * (i % 3), 0f, -3f + 3f * (i / 3)), Quaternion.identity));
            game.wanderTargetTransforms = new List<Transform>();
            for (int i = 0; i < 4; i++)
                game.wanderTargetTransforms.Add(SceneParts.Point(go, "Wander Target " + (i + 1), new Vector3(i % 2 == 0 ? -9f : 9f, 0f, i < 2 ? -5f : 5f), Quaternion.identity));
        }

        // A jet: the trigger and its overlap list on the moving object, the spray under it.
        private static Transform Jet(GameObject parent, string name, Vector3 position, List<ParticleSystem> spray)
        {
            Transform jet = SceneParts.Point(parent, name, position, Quaternion.identity);
            CapsuleCollider water = jet.gameObject.AddComponent<CapsuleCollider>();
            water.center = new Vector3(0f, 2f, 0f);
            water.radius = 1.5f;
            water.height = 4f;
            water.isTrigger = true;
            jet.gameObject.AddComponent<OverlappingTrigger>();
            spray.Add(SceneParts.Child(jet.gameObject, "Spray", new Vector3(0f, 4f, 0f)).AddComponent<ParticleSystem>());
            return jet;
        }
    }
}
