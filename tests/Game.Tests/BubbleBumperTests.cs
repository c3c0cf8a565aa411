using System.Linq;
using UnityEngine;
using Xunit;

public class BubbleBumperTests
{
    // From the start: the lobby picks Bubble Bumper alone; seat 0 rolls north and dashes, then south, then swings north
    // and south, bumping the bots' bubbles (the bots stand: the game has no AI). Each collectable a bubble touches is
    // gone and scores 200 for that bubble's seat; the round confirms the scores at its time limit.
    [Fact]
    public void ARoundOfBubbleBumperScores200ACollectablePickedUpFromTheLobby()
    {
        using (var run = HostRun.Game("bubblebumper.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("BubbleBumper") && GameManagerBase.instance.gameStarted, 60f));
            var game = (GameManager_BubbleBumper)GameManagerBase.instance;
            Assert.Equal(8, Object.FindObjectsOfType<Collectable>().Length);
            Assert.True(run.Until(() => game.gameOver, 60f));
            Assert.True(game.gameTime > game.timeLimit);
            int[] pickups = Enumerable.Range(0, 4).Select(i => log.Of<BubbleBumper_Pickup>().Count(e => e.onlineIndex == i)).ToArray();
            Assert.Equal(8 - pickups.Sum(), Object.FindObjectsOfType<Collectable>().Length);
            var confirmed = run.UntilConfirmed("BubbleBumper");
            Assert.True(pickups[0] > 0, "seat 0 picked nothing up");
            for (int i = 0; i < 4; i++) Assert.Equal(Mathf.Min(1000, 200 * pickups[i]), confirmed[i]);
            run.AssertNoExceptions();
        }
    }

    // A bubble rolled onto a collectable picks it up: the collectable goes, and its seat alone scores 200, once.
    [Fact]
    public void ABubbleThatTouchesACollectablePicksItUpFor200()
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            var game = run.Round<GameManager_BubbleBumper>(32, "HB--");
            Collectable candy = Object.FindObjectsOfType<Collectable>().First(c => c.transform.position.x > 0f && c.transform.position.z > 0f);
            game.characters[1].transform.position = candy.transform.position + new Vector3(0f, Host.BubblePrefab.Radius, 0f);
            run.Until(() => false, 0.5f);
            Assert.True(candy == null);
            Assert.Equal(new[] { 1 }, log.Of<BubbleBumper_Pickup>().Select(e => e.onlineIndex));
            Assert.Equal(new[] { 0, 200, 0, 0 }, game.scores);
            run.AssertNoExceptions();
        }
    }

    // A dash event bursts its seat's bubble along the event's direction by dashSpeed, and leaves the others alone.
    [Fact]
    public void ADashEventBurstsItsSeatsBubbleAlongItsDirection()
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_BubbleBumper>(32, "HB--");
            Rigidbody bubble = game.characters[1].GetComponent<Rigidbody>();
            PlayerDashEvent dash = PlayerDashEvent.Create();
            dash.onlineIndex = 1;
            dash.direction = new Vector2(0f, -1f);
            dash.Send();
            run.Until(() => false, 0.05f);
            Assert.InRange(bubble.velocity.z, -game.dashSpeed, -game.dashSpeed * 0.8f);
            Assert.True(game.characters[0].GetComponent<Rigidbody>().velocity.magnitude < 0.1f);
            run.AssertNoExceptions();
        }
    }
}
