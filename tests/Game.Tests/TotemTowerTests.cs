using System.Linq;
using Xunit;

public class TotemTowerTests
{
    // From the start: the lobby picks Totem Tower alone; seat 0 mashes jump past the 311 presses that smash all 30 of
    // its totems, the bots press at their difficulty's pace. Every 10 presses after the first smash the bottom totem for
    // 35, at most 30 times, and the round confirms those scores (capped at 1000) at its time limit.
    [Fact]
    public void ARoundOfTotemTowerScores35ATenPressesFromTheLobby()
    {
        using (var run = HostRun.Game("totem-tower.txt"))
        {
            EventLog log = EventLog.Start();
            var confirmed = run.UntilConfirmed("TotemTower");
            var game = (GameManager_TotemTower)GameManagerBase.instance;
            Assert.True(game.gameTime > game.timeLimit);
            for (int i = 0; i < 4; i++)
            {
                int presses = log.Of<Game_EatingInput>().Count(e => e.onlineIndex == i);
                int smashes = log.Of<Game_ScoreEvent>().Count(e => e.onlineIndex == i);
                Assert.Equal(System.Math.Min(30, (presses - 1) / 10), smashes);
                Assert.Equal(System.Math.Min(1000, 35 * smashes), confirmed[i]);
                Assert.True(smashes > 0);
            }
            Assert.True(log.Of<Game_EatingInput>().Count(e => e.onlineIndex == 0) > 311);
            Assert.Empty(game.totems[0]);
            run.AssertNoExceptions();
        }
    }

    // Presses and smashes: the 10th press smashes nothing; the 11th smashes the bottom totem, puts a new one on top and
    // scores 35; after the 30th totem no new one comes, the 31st batch finds the stack empty and smashes nothing, and
    // the 1050 points are confirmed as 1000.
    [Theory]
    [InlineData(10, 10, 0)]
    [InlineData(11, 10, 35)]
    [InlineData(320, 0, 1000)]
    public void EveryTenPressesAfterTheFirstSmashTheBottomTotemUpToThirty(int presses, int totemsLeft, int score)
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_TotemTower>(18, "H---");
            BoltEntity bottom = game.totems[0][0];
            for (int i = 0; i < presses; i++) game.ReceiveInput(0, 0);
            Assert.Equal(totemsLeft, game.totems[0].Count);
            Host.GameHost.Step();
            Assert.Equal(presses > 10, !bottom);
            Assert.Equal(score, game.scores[0]);
            game.gameTime = game.timeLimit + 0.01f;
            Assert.Equal(score, run.UntilConfirmed("TotemTower")[0]);
            run.AssertNoExceptions();
        }
    }
}
