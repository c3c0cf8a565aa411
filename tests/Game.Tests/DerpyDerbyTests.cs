using System.Linq;
using UnityEngine;
using Xunit;

public class DerpyDerbyTests
{
    // From the start: the lobby picks Derpy Derby alone; seat 0 walks along the row of bots punching, and knocks one
    // down. Nothing in the game scores, so the round runs to its time limit and confirms 0 for every seat.
    [Fact]
    public void ARoundOfDerpyDerbyConfirmsZeroForEverySeatAtItsTimeLimitFromTheLobby()
    {
        using (var run = HostRun.Game("derpyderby.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("DerpyDerby") && GameManagerBase.instance.gameStarted, 60f));
            var game = (GameManager_DerpyDerby)GameManagerBase.instance;
            var goobers = game.characters.Select(c => c.GetComponent<NetworkedGooberController>()).ToArray();
            bool knocked = false;
            Assert.True(run.Until(() =>
            {
                knocked |= goobers.Skip(1).Any(g => g != null && g.ragdolling);
                return game.gameOver;
            }, 60f));
            Assert.True(game.gameTime > game.timeLimit);
            Assert.Contains(log.Of<PlayerPunchEvent>(), e => e.onlineIndex == 0);
            Assert.True(knocked, "seat 0 knocked no bot down");
            Assert.Equal(new[] { 0, 0, 0, 0 }, run.UntilConfirmed("DerpyDerby").ToArray());
            run.AssertNoExceptions();
        }
    }
}
