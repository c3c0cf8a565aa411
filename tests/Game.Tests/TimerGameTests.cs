using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class TimerGameTests
{
    // Started as the host's --scene option starts it: seat 0 walks and jumps, the bots stand. The timer runs from the
    // scene's start; once its 30 s are out the round ends, well before the 45 s time limit, and confirms 0 for every seat,
    // which the score scene tallies.
    [Fact]
    public void TheTimerGameConfirmsZerosOnceItsThirtySecondsAreOut()
    {
        using (var run = HostRun.Scene("TimerGame", "timergame.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("TimerGame"), 10f));
            float loaded = GameHost.Now;
            var game = run.Started<TimerGameManager>();
            Vector3 start = PlayerManager.instance.players[0].player.transform.position;
            float farthest = 0f;
            Assert.True(run.Until(() =>
            {
                farthest = Mathf.Max(farthest, (PlayerManager.instance.players[0].player.transform.position - start).magnitude);
                return PlayerManager.scoreConfirmations.ContainsKey(0);
            }, 40f));
            Assert.InRange(GameHost.Now - loaded, 30f, 31f);
            Assert.True(game.timer <= 0f);
            Assert.True(game.gameTime < game.timeLimit);
            Assert.Equal(new[] { 0, 0, 0, 0 }, PlayerManager.scoreConfirmations[0].ToArray());
            Assert.True(farthest > 2f, "seat 0 walked " + farthest);
            Assert.Contains(log.Of<PlayerJumpEvent>(), e => e.onlineIndex == 0);
            Assert.True(run.Until(() => HostRun.InScene("OnlineScoreScene"), 10f));
            Assert.True(PlayerManager.instance.players.Take(4).All(p => p.isEnabled));
            Assert.True(PlayerManager.instance.players.Skip(1).All(p => p.isAI) && !PlayerManager.instance.players[0].isAI);
            run.AssertNoExceptions();
        }
    }

    // The timer runs on the game's global clock, which the game's pause stops: paused for 10 s, the timer holds, and the
    // round ends 10 s later than it would.
    [Fact]
    public void ThePauseHoldsTheTimer()
    {
        using (var run = HostRun.Scene("TimerGame"))
        {
            var game = run.Started<TimerGameManager>();
            float left = game.timer;
            GameTimeManager.instance.paused = true;
            run.Until(() => false, 10f);
            Assert.Equal(left, game.timer);
            GameTimeManager.instance.paused = false;
            Assert.False(run.Until(() => game.gameOver, left - 1f));
            Assert.True(run.Until(() => game.gameOver, 2f));
            run.AssertNoExceptions();
        }
    }
}
