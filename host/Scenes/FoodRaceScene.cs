using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "FoodRace": a walled floor with a long table, the camera rig before it, the round (SceneParts.Round) of eating
    /// goobers in a row behind the table facing the camera, waiting for every seat to confirm the button sequence
    /// (useCustomWaiting), and GameManager_FoodRace with: each seat's food (a body showing one of three blank dishes,
    /// RandomizeVisibleChildren) at its spot on the table, the crumbs it emits, the ButtonComboUI over the seat that shows
    /// its dish's five buttons, and the AI's delay between presses by difficulty.
    /// </summary>
    public static class FoodRaceScene
    {
        public static void Build()
        {
            SceneParts.Arena(new Vector3(20f, 1f, 12f));
            SceneParts.CameraRig(new Vector3(0f, 5f, -10f), Quaternion.Euler(15f, 0f, 0f));
            var table = new GameObject("Table");
            table.transform.position = new Vector3(0f, 0.5f, -1.8f);
            table.AddComponent<BoxCollider>().size = new Vector3(14f, 1f, 1.4f);

            Canvas canvas = SceneParts.Canvas();
            var game = SceneParts.Round<GameManager_FoodRace>(canvas, PlayerType.GooberEating, new Vector3(-4.5f, 0.05f, 0f), new Vector3(3f, 0f, 0f),
                Quaternion.Euler(0f, 180f, 0f));
            game.useCustomWaiting = true;
            // The seats' dishes as Unity deserializes the scene's lists: empty.
            game.playerOneSequence = new List<string>();
            game.playerTwoSequence = new List<string>();
            game.playerThreeSequence = new List<string>();
            game.playerFourSequence = new List<string>();
            game.aiTimerRange = new Vector2(0.3f, 0.6f);
            game.aiCurve = SceneParts.Line(0f, 1.5f, 1f, 0.5f);
            for (int i = 0; i < 4; i++)
            {
                Transform spot = SceneParts.Point(table, "Food Spawn " + (i + 1), new Vector3(-4.5f + 3f * i, 1.35f, -1.8f), Quaternion.identity);
                game.foodSpawns.Add(spot);
                game.particles.Add(SceneParts.Child(spot.gameObject, "Crumbs", Vector3.zero).AddComponent<ParticleSystem>());
                game.currentFood[i] = Food("Food " + (i + 1));
                game.buttonUis.Add(SceneParts.Child(canvas.gameObject, "Buttons " + (i + 1), new Vector3(-600f + 400f * i, 300f, 0f)).AddComponent<ButtonComboUI>());
            }
        }

        private static GameObject Food(string name)
        {
            GameObject food = SceneParts.Prop(name);
            food.AddComponent<Rigidbody>();
            food.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
            for (int i = 0; i < 3; i++)
                SceneParts.Child(food, "Dish " + (i + 1), Vector3.zero).AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Dish " + (i + 1) };
            food.AddComponent<RandomizeVisibleChildren>();
            return food;
        }
    }
}
