using System.Linq;
using UnityEngine;
using Xunit;

public class SkeeballTests
{
    // Started as the host's --scene option starts it. The game's gravity pulls down and along the lane (+z): the bots'
    // balls, which nothing steers (the game has no AI), roll to its far end, while seat 0's stick pushes its ball back up
    // the lane. The server created each seat's ball once; it sends none of its stick input as NInputState, which only a
    // client sends. Nothing scores and nothing ends the round: past its time limit the scene stays, with no scores.
    [Fact]
    public void SkeeballRollsTheBallsDownTheLaneAndNeverEnds()
    {
        using (var run = HostRun.Scene("Skeeball", "skeeball.txt"))
        {
            EventLog log = EventLog.Start();
            var game = run.Started<GameManager_Skeeball>();
            Assert.Equal(new Vector3(0f, -50f, 5f), Physics.gravity);
            Assert.Equal(4, Object.FindObjectsOfType<NetworkedBubbleControllerBehaviour>().Length);
            Assert.Equal(4, game.numAttached);
            Transform[] balls = Enumerable.Range(0, 4).Select(i => PlayerManager.instance.players[i].player.transform).ToArray();
            Assert.Equal(4, balls.Distinct().Count());
            Assert.True(run.Until(() => balls[0].position.z > 10f, 5f), "seat 0's ball did not roll down the lane");
            float lowest = float.MaxValue;
            Assert.False(run.Until(() =>
            {
                lowest = Mathf.Min(lowest, balls[0].position.z);
                return game.gameOver || PlayerManager.scoreConfirmations.Count > 0;
            }, game.timeLimit + 10f));
            Assert.True(lowest < -10f, "seat 0 pushed its ball up the lane to " + lowest);
            Assert.All(balls.Skip(1), b => Assert.True(b.position.z > 15f, "a bot's ball stopped at " + b.position));
            Assert.True(game.gameTime > game.timeLimit);
            Assert.True(HostRun.InScene("Skeeball"));
            Assert.Empty(log.Of<NInputState>());
            run.AssertNoExceptions();
        }
    }

    // The server creates a ball for each enabled seat, human or bot, and none for an empty seat.
    [Fact]
    public void TheServerCreatesABallForEachEnabledSeatOnly()
    {
        using (var run = HostRun.Scene("Skeeball"))
        {
            Assert.True(run.Until(() => TransitionManager.instance != null && TransitionManager.instance.transitionController != null
                && TransitionManager.instance.transitionController.sceneToLoad == "Skeeball", 5f));
            PlayerManager.instance.players[2].isEnabled = false;
            var game = run.Started<GameManager_Skeeball>();
            Assert.Equal(3, Object.FindObjectsOfType<NetworkedBubbleControllerBehaviour>().Length);
            Assert.Equal(new[] { true, true, false, true }, game.characters.Select(c => c != null).ToArray());
            run.AssertNoExceptions();
        }
    }
}
