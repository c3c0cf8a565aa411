using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class SwimmingRaceTests
{
    // A living swimmer's score: x/225*850 plus its lead on the camera/11*300, kept within 0..1000.
    private static int Score(Transform swimmer)
    {
        float x = swimmer.position.x, camDiff = x - Camera.main.transform.position.x;
        return Mathf.Clamp((int)((x / 225 * 850) + (camDiff / 11 * 300)), 0, 1000);
    }

    // From the start: the lobby picks Swimming Race alone; seat 0 strokes along with the scrolling camera, then turns back
    // and the kill zone behind the screen takes it; the bots keep up to the time limit. Each seat's confirmed score is what
    // its place gave on its last frame alive in the round.
    [Fact]
    public void ARoundOfSwimmingRaceScoresPlaceAndLeadAndTheKillZoneKillsFromTheLobby()
    {
        using (var run = HostRun.Game("swimming-race.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("SwimmingRace") && GameManagerBase.instance.gameStarted, 60f));
            var game = (GameManager_SwimmingRace)GameManagerBase.instance;
            var last = new int[4];
            Assert.True(run.Until(() =>
            {
                for (int i = 0; i < 4 && game.gameStarted && game.gameTime < game.timeLimit; i++)
                    if (!game.controllers[i].dead) last[i] = Score(game.controllers[i].transform);
                return game.gameTime > game.timeLimit;
            }, 60f));
            var confirmed = run.UntilConfirmed("SwimmingRace");
            Assert.Equal(new[] { 0 }, log.Of<PlayerDieEvent>().Select(e => e.onlineIndex));
            Assert.True(game.controllers[0].dead && PlayerManager.instance.players[0].isDead);
            Assert.Equal(last, confirmed);
            Assert.True(confirmed[0] > 0 && confirmed.Skip(1).All(s => s > confirmed[0]));
            run.AssertNoExceptions();
        }
    }

    // The score is kept within 0..1000: far along the course it is 1000 whatever the lead, and trailing the camera near
    // the start it is 0.
    [Theory]
    [InlineData(240f, 250f, 1000)]
    [InlineData(10f, 0f, 0)]
    public void TheScoreIsKeptWithin0And1000(float cameraX, float swimmerX, int score)
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_SwimmingRace>(16, "H---");
            Camera.main.transform.root.position = new Vector3(cameraX, 6f, -20f);
            game.controllers[0].transform.position = new Vector3(swimmerX, 5f, 0f);
            GameHost.Step();
            Assert.Equal(score, game.scores[0]);
            Assert.False(game.controllers[0].dead);
        }
    }

    // When every swimmer is dead the round ends before its time limit, each keeping the score it had when it died.
    [Fact]
    public void TheRoundEndsWhenEverySwimmerIsDeadWithTheirLastScores()
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_SwimmingRace>(16, "BB--");
            Assert.True(run.Until(() => game.scores[0] > 0 && game.scores[1] > 0, 5f));
            var before = game.scores.ToList();
            Vector3 zone = Object.FindObjectsOfType<ProcessTrigger>().Single(t => t.id == "Ragdoll").transform.position;
            foreach (var swimmer in game.controllers.Take(2)) swimmer.transform.position = zone;
            var confirmed = run.UntilConfirmed("SwimmingRace");
            Assert.True(game.gameTime < game.timeLimit);
            Assert.True(game.controllers.Take(2).All(c => c.dead));
            Assert.Equal(before, confirmed);
            run.AssertNoExceptions();
        }
    }
}
