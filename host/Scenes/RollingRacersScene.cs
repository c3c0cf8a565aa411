using UnityEngine;

namespace Host
{
    /// <summary>
    /// "RollingRacers" and "Sumoballs", the bumper-ball games: Paint Balls' round (PaintBallsScene.Round) with the balls'
    /// spawns on a ring around the centre, each within the AI's reach of it (rangeFromCenter, 10) so the bots have
    /// targets from the start, and the game's manager with the centre, the explosion of two balls meeting and the AI's
    /// curve. A ball knocked off the edge falls below −15 and is put back at its spawn.
    /// </summary>
    public static class RollingRacersScene
    {
        // A bot steers toward its target on a tick when two draws pass: above aiCurve(difficulty) and above 0.5, so a
        // bot of difficulty 0 steers on a tenth of its ticks and one of difficulty 1 on two fifths.
        private static readonly AnimationCurve AICurve = SceneParts.Line(0f, 0.8f, 1f, 0.2f);

        public static void Build()
        {
            var game = Round<GameManager_RollingRacers>(out Transform center, out GameObject explosion);
            game.center = center;
            game.explosionPrefab = explosion;
            game.aiCurve = AICurve;
        }

        public static void BuildSumoballs()
        {
            var game = Round<GameManager_Sumoballs>(out Transform center, out GameObject explosion);
            game.center = center;
            game.explosionPrefab = explosion;
            game.aiCurve = AICurve;
        }

        // Seat 0 west of the centre, 7 away, and each next seat a quarter turn further round.
        private static T Round<T>(out Transform center, out GameObject explosion) where T : GameManagerBase
        {
            var game = PaintBallsScene.Round<T>(32f, Vector3.zero, out center, out explosion);
            for (int i = 0; i < 4; i++)
                game.spawns[i].position = Quaternion.Euler(0f, 90f * i, 0f) * new Vector3(-7f, BubblePrefab.Radius, 0f);
            return game;
        }
    }
}
