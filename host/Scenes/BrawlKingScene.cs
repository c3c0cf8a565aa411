using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "BrawlKing": a walled floor, the camera rig, the round (SceneParts.Round) and GameManager_BrawlKing with the crown
    /// pickup at the middle of the floor (a trigger whose ProcessTrigger, "CrownPickup", crowns the first goober to touch
    /// it), the blank crown that follows the holder's hips at crownOffset, and the four corners the holder's AI wanders
    /// between. Goobers punch (X) and kick (B): either takes the crown from its holder.
    /// </summary>
    public static class BrawlKingScene
    {
        public static void Build()
        {
            SceneParts.Arena(new Vector3(16f, 1f, 12f));
            SceneParts.CameraRig(new Vector3(0f, 13f, -13f), Quaternion.Euler(45f, 0f, 0f));
            GameManager_BrawlKing game = SceneParts.Round<GameManager_BrawlKing>(SceneParts.Canvas(), PlayerType.GooberController, new Vector3(-4.5f, 0.05f, -4f), new Vector3(3f, 0f, 0f), Quaternion.Euler(0f, 180f, 0f));
            GameObject go = game.gameObject;
            game.playerController.enableKick = true;
            game.playerController.kick = ControllerLogicBase.Button.B;

            GameObject pickup = SceneParts.Child(go, "Crown Pickup", new Vector3(0f, 1f, 0f));
            SphereCollider reach = pickup.AddComponent<SphereCollider>();
            reach.radius = 0.75f;
            reach.isTrigger = true;
            pickup.AddComponent<ProcessTrigger>().id = "CrownPickup";
            game.collectable = pickup;
            game.crown = SceneParts.Child(go, "Crown", new Vector3(0f, 1f, 0f));
            game.crownOffset = new Vector3(0f, 1.2f, 0f);

            var wander = new List<Transform>();
            for (int i = 0; i < 4; i++)
                wander.Add(SceneParts.Point(go, "Wander Target " + (i + 1), new Vector3(i % 2 == 0 ? -5.5f : 5.5f, 0f, i < 2 ? -4f : 4f), Quaternion.identity));
            game.wanderTargetTransforms = wander;
        }
    }
}
