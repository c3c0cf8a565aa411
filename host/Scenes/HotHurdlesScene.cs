using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "HotHurdles": a square floor with no walls, the camera rig, the round (SceneParts.Round) and
    /// GameManager_HotHurdles with its spinner: a post at the centre turning a low hammer arm over the floor, whose trigger
    /// ("Hazard_Spinner", with the VelocityCalculator the hit reads) knocks down whoever it touches. The arm turns at
    /// rotationSpeed(gameTime) x 2.5 degrees a second: 50 at the start, 125 from 30 s on. The AI wanders between points
    /// around the floor and jumps with the chance aiCurve gives its difficulty, each time it runs.
    /// </summary>
    public static class HotHurdlesScene
    {
        // From the post to past the floor's corners, so no spot on the floor is out of its reach.
        private const float ArmLength = 9.5f;

        public static void Build()
        {
            SceneParts.Platform(new Vector3(14f, 1f, 14f));
            SceneParts.CameraRig(new Vector3(0f, 14f, -14f), Quaternion.Euler(45f, 0f, 0f));
            GameManager_HotHurdles game = SceneParts.Round<GameManager_HotHurdles>(SceneParts.Canvas(), PlayerType.GooberController, new Vector3(-4.5f, 0.05f, -4f), new Vector3(3f, 0f, 0f), Quaternion.Euler(0f, 180f, 0f));
            GameObject go = game.gameObject;

            var spinner = new GameObject("Spinner");
            SceneParts.Child(spinner, "Post", new Vector3(0f, 1f, 0f)).AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
            GameObject arm = SceneParts.Child(spinner, "Hammer Arm", new Vector3(ArmLength / 2f + 0.5f, 0.4f, 0f));
            BoxCollider hit = arm.AddComponent<BoxCollider>();
            hit.size = new Vector3(ArmLength, 0.5f, 0.5f);
            hit.isTrigger = true;
            arm.AddComponent<ProcessTrigger>().id = "Hazard_Spinner";
            arm.AddComponent<VelocityCalculator>();
            game.spinner = spinner;
            game.rotationSpeed = SceneParts.Line(0f, 20f, 30f, 50f);
            game.aiCurve = SceneParts.Line(0f, 0.01f, 1f, 0.05f);

            var wander = new List<Transform>();
            for (int i = 0; i < 8; i++)
                wander.Add(SceneParts.Point(go, "Wander Target " + (i + 1), Quaternion.Euler(0f, 45f * i, 0f) * new Vector3(0f, 0f, 4.5f), Quaternion.identity));
            game.wanderTargetTransforms = wander;
        }
    }
}
