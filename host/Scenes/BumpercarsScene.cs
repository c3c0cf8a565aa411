using UnityEngine;

namespace Host
{
    /// <summary>
    /// "Bumpercars": a walled floor whose walls are lined with spikes (a "Spikes" trigger strip along each wall's face,
    /// as high as the walls), the camera rig and the round (SceneParts.Round) of bumper cars, in a row across the middle,
    /// with GameManager_Bumpercars and the balloon's pop. A car driven or bumped into a wall pushes the balloon on that
    /// side into the spikes, and the balloon pops.
    /// </summary>
    public static class BumpercarsScene
    {
        private const float Size = 28f;

        public static void Build()
        {
            SceneParts.Arena(new Vector3(Size, 1f, Size));
            var spikes = new GameObject("Spikes");
            for (int i = 0; i < 4; i++)
            {
                Quaternion side = Quaternion.Euler(0f, 90f * i, 0f);
                GameObject strip = SceneParts.Child(spikes, "Spikes " + (i + 1), side * new Vector3(0f, 1.5f, Size / 2f - 0.3f));
                strip.transform.rotation = side;
                BoxCollider trigger = strip.AddComponent<BoxCollider>();
                trigger.size = new Vector3(Size, 3f, 0.6f);
                trigger.isTrigger = true;
                strip.AddComponent<ProcessTrigger>().id = "Spikes";
            }
            SceneParts.CameraRig(new Vector3(0f, 26f, -24f), Quaternion.Euler(50f, 0f, 0f));
            var game = SceneParts.Round<GameManager_Bumpercars>(SceneParts.Canvas(), PlayerType.GooberBumpercar,
                new Vector3(-9f, BubblePrefab.Radius, 0f), new Vector3(6f, 0f, 0f), Quaternion.identity);
            game.popVFX = SceneParts.Prop("Pop VFX");
        }
    }
}
