using System.Linq;
using UnityEngine;
using Xunit;

public class CandyBrawlTests
{
    // From the start: the lobby picks Candy Brawl alone; seat 0 walks along both rows of candy and then along the bots'
    // row, punching (the bots stand: the game has no AI). Each candy a goober touches is gone and scores 50 for its seat;
    // the round confirms the scores at its time limit.
    [Fact]
    public void ARoundOfCandyBrawlScores50ACandyPickedUpFromTheLobby()
    {
        using (var run = HostRun.Game("candybrawl.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("CandyBrawl") && GameManagerBase.instance.gameStarted, 60f));
            var game = (GameManager_CandyBrawl)GameManagerBase.instance;
            Assert.Equal(10, Object.FindObjectsOfType<Collectable>().Length);
            Assert.True(run.Until(() => game.gameOver, 60f));
            Assert.True(game.gameTime > game.timeLimit);
            int[] pickups = Enumerable.Range(0, 4).Select(i => log.Of<BubbleBumper_Pickup>().Count(e => e.onlineIndex == i)).ToArray();
            Assert.Equal(10 - pickups.Sum(), Object.FindObjectsOfType<Collectable>().Length);
            var confirmed = run.UntilConfirmed("CandyBrawl");
            Assert.True(pickups[0] > 0, "seat 0 picked up no candy");
            for (int i = 0; i < 4; i++) Assert.Equal(50 * pickups[i], confirmed[i]);
            run.AssertNoExceptions();
        }
    }

    // A goober put on a candy takes it: the candy goes and its seat scores 50, once. A ball that is no goober lands on a
    // candy and takes nothing.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AGooberThatTouchesACandyTakesItFor50(bool goober)
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            var game = run.Round<GameManager_CandyBrawl>(33, "HB--");
            Collectable candy = Object.FindObjectsOfType<Collectable>().First(c => c.transform.position.x > 4f);
            if (goober)
                game.characters[1].transform.position = candy.transform.position;
            else
            {
                var ball = new GameObject("Ball");
                ball.transform.position = candy.transform.position + Vector3.up;
                ball.AddComponent<Rigidbody>();
                ball.AddComponent<SphereCollider>().radius = 0.5f;
            }
            run.Until(() => false, 0.5f);
            Assert.Equal(goober, candy == null);
            Assert.Equal(goober ? new[] { 1 } : new int[0], log.Of<BubbleBumper_Pickup>().Select(e => e.onlineIndex));
            Assert.Equal(new[] { 0, goober ? 50 : 0, 0, 0 }, game.scores);
            run.AssertNoExceptions();
        }
    }
}
