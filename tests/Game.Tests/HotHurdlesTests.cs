using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class HotHurdlesTests
{
    // From the start: the lobby picks Hot Hurdles alone; seat 0 steps out and jumps over the arm each time it comes
    // round, the bots wander, hunt and jump at random. A seat's score is the share of the time limit it stayed up, times 1000:
    // a seat knocked down keeps the score it had then, and a seat still up at the time limit confirms 1000.
    [Fact]
    public void ARoundOfHotHurdlesScoresTheTimeEachSeatStayedUpFromTheLobby()
    {
        using (var run = HostRun.Game("hothurdles.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("HotHurdles"), 60f));
            var game = (GameManager_HotHurdles)GameManagerBase.instance;

            // Each frame: the game time while a seat is up, and its score on the first frame it is seen down.
            var up = new float[4];
            var down = new int?[4];
            var downAt = new float[4];
            Assert.True(run.Until(() =>
            {
                for (int i = 0; i < 4; i++)
                {
                    if (game.controllers[i] == null || down[i] != null) continue;
                    if (!game.controllers[i].dead) up[i] = game.gameTime;
                    else
                    {
                        down[i] = game.scores[i];
                        downAt[i] = game.gameTime;
                    }
                }
                return PlayerManager.scoreConfirmations.ContainsKey(0);
            }, 90f));
            List<int> confirmed = PlayerManager.scoreConfirmations[0];

            // Seat 0 mostly outlasts the bots (a bot that hunts it can still push it off the floor); the round runs to
            // its time limit while anyone is up, and ends early once everyone is down.
            Assert.True(log.Of<PlayerJumpEvent>().Count(e => e.onlineIndex == 0) > 1, "seat 0 did not jump");
            Assert.Contains(down, d => d != null);
            Assert.Equal(down.Any(d => d == null), game.gameTime > game.timeLimit);
            for (int i = 0; i < 4; i++)
            {
                if (down[i] == null)
                {
                    Assert.Equal(1000, confirmed[i]);
                    continue;
                }
                Assert.Contains(log.Of<PlayerDieEvent>(), e => e.onlineIndex == i);
                Assert.Equal(down[i], confirmed[i]);
                Assert.InRange(confirmed[i], (int)(up[i] / game.timeLimit * 1000), (int)(downAt[i] / game.timeLimit * 1000));
            }
            run.AssertNoExceptions();
        }
    }

    // Two seats stand at their spawns: one is dropped below the floor, the arm comes round to the other. The fall
    // knocks down with a random launch (200-340 up), the hammer with its speed and 10 up; neither gets up again, each
    // keeps the score it had when it went down, and with everyone down the round ends before its time limit.
    [Fact]
    public void AFallAndAHammerHitKnockSeatsDownForGoodAndEndTheRoundEarly()
    {
        using (var run = new HostRun(""))
        {
            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
            INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
            state.gameMode = GamesManager.GAMEMODE_ADVENTURE;
            state.bots = 0;
            state.totalPlayers = 2;
            for (int i = 0; i < 4; i++)
            {
                PlayerManager.instance.players[i].isAI = false;
                PlayerManager.instance.players[i].isEnabled = i < 2;
            }
            state.nextGame = 2;
            GamesManager.instance.LoadNextGame();

            Assert.True(run.Until(() => HostRun.InScene("HotHurdles"), 10f));
            var game = (GameManager_HotHurdles)GameManagerBase.instance;
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => game.gameStarted && game.gameTime > 0.5f, 10f));
            NetworkedGooberController faller = game.controllers[1], hit = game.controllers[0];
            faller.transform.position = new Vector3(30f, -8f, 0f);
            Assert.True(run.Until(() => faller.dead, 0.1f));
            int fellWith = game.scores[1];
            Assert.True(fellWith > 0);
            Assert.False(hit.dead);

            Assert.True(run.Until(() => hit.dead, 10f));
            int hitWith = game.scores[0];
            Assert.True(hitWith > fellWith);
            PlayerDieEvent fall = log.Of<PlayerDieEvent>().Single(e => e.onlineIndex == 1);
            PlayerDieEvent hammer = log.Of<PlayerDieEvent>().Single(e => e.onlineIndex == 0);
            Assert.InRange(fall.ragdollForce.y, 200f, 340f);
            Assert.Equal(10f, hammer.ragdollForce.y);

            Assert.True(run.Until(() => PlayerManager.scoreConfirmations.ContainsKey(0), 2f));
            Assert.True(game.gameTime < game.timeLimit);
            Assert.Equal(new List<int> { hitWith, fellWith, 0, 0 }, PlayerManager.scoreConfirmations[0]);
            run.Until(() => false, 2.5f);
            Assert.All(new[] { hit, faller }, c => Assert.True(c.dead && c.ragdolling));
            Assert.All(new[] { 0, 1 }, i => Assert.True(PlayerManager.instance.players[i].isDead));
            run.AssertNoExceptions();
        }
    }
}
