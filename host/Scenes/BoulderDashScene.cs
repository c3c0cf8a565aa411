using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "BoulderDash": a floor with open edges (20 by 16) and, beyond its far end, a ramp 30 long rising at 20 degrees
    /// (10 up);
    /// the camera rig and the round (SceneParts.Round) with GameManager_BoulderDash. The server rolls a rock every
    /// spawnTimer (1 s) from the spawn point over the ramp's top, up to spawnRange (8) to either side: it comes down the
    /// ramp and over the floor, where the seats stand, and off its near end. A rock's size is drawn from rockSizeRange
    /// (1.5 to 3), at half of it at the start and the whole at the time limit; a downed seat's head rock comes from the
    /// same spawn. The explosion is a blank prop; the AI's positions are ten points on the floor to flee to, and the
    /// weaker the bot, the more often it misses its flight (aiCurve 0.3 at difficulty 0, 0.05 at 1) and the weaker it
    /// steers its head rock.
    /// </summary>
    public static class BoulderDashScene
    {
        private const float Slope = 20f, RampLength = 30f, FloorEnd = 6f;

        public static void Build()
        {
            SceneParts.Platform("Floor", new Vector3(0f, 0f, FloorEnd - 8f), new Vector3(20f, 1f, 16f));
            Quaternion tilt = Quaternion.Euler(-Slope, 0f, 0f);
            Vector3 foot = new Vector3(0f, 0f, FloorEnd), top = foot + tilt * new Vector3(0f, 0f, RampLength);
            var ramp = new GameObject("Ramp");
            ramp.transform.position = (foot + top) / 2f - tilt * new Vector3(0f, 0.5f, 0f);
            ramp.transform.rotation = tilt;
            ramp.AddComponent<BoxCollider>().size = new Vector3(20f, 1f, RampLength);

            GameObject rig = SceneParts.CameraRig(new Vector3(0f, 14f, -22f), Quaternion.Euler(30f, 0f, 0f));
            rig.GetComponentInChildren<Camera>().gameObject.AddComponent<ScreenColorFlash>().effect = new Material { name = "Color Flash" };
            GameManager_BoulderDash game = SceneParts.Round<GameManager_BoulderDash>(SceneParts.Canvas(), PlayerType.GooberController, new Vector3(-4.5f, 0.05f, -3f), new Vector3(3f, 0f, 0f), Quaternion.identity);
            GameObject go = game.gameObject;
            game.spawnPoint = SceneParts.Point(go, "Rock Spawn", top + new Vector3(0f, 2f, -2f), Quaternion.identity);
            game.spawnRange = new Vector3(8f, 0f, 1f);
            game.rockSizeRange = new Vector2(1.5f, 3f);
            game.explosionPrefab = SceneParts.Prop("Explosion");
            game.aiCurve = SceneParts.Line(0f, 0.3f, 1f, 0.05f);
            game.positions = new List<Transform>();
            for (int i = 0; i < 10; i++)
                game.positions.Add(SceneParts.Point(go, "Position " + (i + 1), new Vector3(-8f + 4f * (i % 5), 0f, i < 5 ? -6f : -2f), Quaternion.identity));

            // The round's looks: the clock and its time go from green to red as the time runs out; the score popups drift
            // up with their text a unit above them; the countdown shrinks from twice its size; the banner's "the winner is"
            // cycles through the hues and the winner's name pulses; the winner's sparkle bobs, facing the camera.
            var timeLeft = new Gradient { colorKeys = new[] { new GradientColorKey(Color.red, 0f), new GradientColorKey(Color.green, 1f) } };
            game.gameTimerClock.gameObject.AddComponent<SetRadialFillColor>().color = timeLeft;
            SetTextColorFromRadialFill timerText = game.gameTimer.gameObject.AddComponent<SetTextColorFromRadialFill>();
            timerText.getFillFromImage = game.gameTimerClock;
            timerText.color = timeLeft;
            game.scoresText.popupPrefab.AddComponent<ConstantMotion>().speed = new Vector3(0f, 1f, 0f);
            game.scoresText.popupPrefab.transform.GetChild(0).gameObject.AddComponent<SetLocalPosition>().localPosition = new Vector3(0f, 1f, 0f);
            game.countdownPrefab.AddComponent<ScaleAnimator>().scale = SceneParts.Line(0f, 2f, 0.5f, 1f);
            WinnerCanvas banner = game.winnerTextPrefab.GetComponent<WinnerCanvas>();
            banner.theWinnerIs.gameObject.AddComponent<ColorCycler>();
            FontSizeWave pulse = banner.winnerName.gameObject.AddComponent<FontSizeWave>();
            pulse.range = new Vector2(60f, 72f);
            pulse.speed = 360f;
            game.winnerVFXPrefab.AddComponent<Billboard>();
            ConstantWave bob = game.winnerVFXPrefab.AddComponent<ConstantWave>();
            bob.speed = 180f;
            bob.scale = 0.2f;
            go.AddComponent<LooksReport>();
        }
    }
}
