using System.Linq;
using UnityEngine;
using Xunit;

public class ChasingGhostsTests
{
    // The score the rule gives a seat standing at game time t: t/(timeLimit - 0.5) of 1000, and 1000 from 999 on.
    private static int TimeScore(GameManager_ChasingGhosts game, float t)
    {
        int score = (int)(t / (game.timeLimit - 0.5f) * 1000);
        return score >= 999 ? 1000 : score;
    }

    // From the start: the lobby picks Chasing Ghosts alone; seat 0 walks up to the AI ghost and is knocked down, and its
    // ghost sweeps the floor by the stick while the bots wander, are caught and chase as ghosts. A seat knocked down
    // stays down with the score of its time standing; a ghost of its own that knocks a goober down adds 200. The round
    // ends when everyone is down, or at the time limit with 1000 for whoever still stands.
    [Fact]
    public void ARoundOfChasingGhostsScoresTimeStandingAndGhostKnockdownsFromTheLobby()
    {
        using (var run = HostRun.Game("chasingghosts.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("ChasingGhosts"), 60f));
            var game = (GameManager_ChasingGhosts)GameManagerBase.instance;
            var standing = new float[4];
            var down = new float[4];
            int seen = 0;
            Assert.True(run.Until(() =>
            {
                foreach (BubbleBumper_Pickup hit in log.Of<BubbleBumper_Pickup>().Skip(seen))
                {
                    Assert.True(game.controllers[hit.onlineIndex].ragdolling, "a standing seat's ghost scored");
                    seen++;
                }
                for (int i = 0; i < 4; i++)
                {
                    NetworkedGooberController c = game.controllers[i];
                    if (c != null && !c.ragdolling) standing[i] = game.gameTime;
                    else if (c != null && down[i] <= standing[i]) down[i] = game.gameTime;
                }
                return PlayerManager.scoreConfirmations.ContainsKey(0);
            }, 150f));
            var confirmed = PlayerManager.scoreConfirmations[0];

            Assert.True(game.controllers.All(c => c.ragdolling) || game.gameTime > game.timeLimit);
            Assert.True(game.controllers[0].ragdolling);
            Assert.Equal(0, ((CharacterCustomization)game.ghosts[0].GetComponent<BoltEntity>().attachToken).onlineIndex);
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(game.controllers[i].ragdolling, game.ghosts[i] != null);
                int hits = log.Of<BubbleBumper_Pickup>().Count(p => p.onlineIndex == i);
                int low = TimeScore(game, standing[i]), high = down[i] > standing[i] ? TimeScore(game, down[i]) : low;
                Assert.InRange(confirmed[i], System.Math.Min(1000, low + 200 * hits), System.Math.Min(1000, high + 200 * hits));
            }
            run.AssertNoExceptions();
        }
    }

    // Boots to the lobby and starts Chasing Ghosts with seat 0 a player who does nothing and seat 1 a bot or another such
    // player, and returns its manager once the round's clock runs.
    private static GameManager_ChasingGhosts StartChasingGhosts(HostRun run, bool bot)
    {
        var game = run.Round<GameManager_ChasingGhosts>(27, bot ? "HB--" : "HH--");
        Assert.True(run.Until(() => game.gameTime > 0f, 10f));
        return game;
    }

    // The server's stage: every 3 to 6 s one wall, picked at random, flips between up and down and eases to upPos or
    // downPos; the AI ghost drifts toward the nearest standing goober at aiGhostSpeed(gameTime).
    [Fact]
    public void AWallFlipsAtItsTimeAndTheAIGhostDriftsToTheNearestGoober()
    {
        using (var run = new HostRun(""))
        {
            GameManager_ChasingGhosts game = StartChasingGhosts(run, false);
            Assert.All(game.movingWalls, w => Assert.Equal(game.downPos.position.y, w.transform.position.y, 2));
            Vector3 ghost = game.aiGhost.transform.position;
            Transform nearest = game.controllers.Where(c => c != null).OrderBy(c => Vector3.Distance(c.transform.position, ghost)).First().transform;
            float before = Vector3.Distance(nearest.position, ghost);
            game.wallsTimer = 0f;
            Assert.False(run.Until(() => false, 1f));

            Assert.Equal(1, game.wallsUp.Count(up => up));
            Assert.InRange(game.wallsTimer, 2f, 6f);
            for (int i = 0; i < 4; i++)
                Assert.Equal((game.wallsUp[i] ? game.upPos : game.downPos).position.y, game.movingWalls[i].transform.position.y, 1);
            float moved = before - Vector3.Distance(nearest.position, game.aiGhost.transform.position);
            Assert.InRange(moved, 1.9f, 2.2f);
            run.AssertNoExceptions();
        }
    }

    // A bot chasing a goober punches while within reach of it (1.5 units): a bot that wanders up to seat 0, which stands
    // idle, and turns on it there punches it down for good, long before the AI ghost drifts that far.
    [Fact]
    public void ABotChasingAGooberBesideItPunchesItDown()
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            GameManager_ChasingGhosts game = StartChasingGhosts(run, true);
            Transform seat0 = game.controllers[0].transform, bot = game.controllers[1].transform;
            AI.instance.state[1] = 0;
            AI.instance.targets[1] = seat0;
            AI.instance.timers[1] = 10f;
            Assert.True(run.Until(() => Vector3.Distance(bot.position, seat0.position) < 1.3f, 2f));
            Assert.False(game.controllers[0].ragdolling);
            AI.instance.state[1] = 1;
            Assert.True(run.Until(() => game.controllers[0].ragdolling, 2f), "the chasing bot did not knock seat 0 down");
            Assert.Contains(log.Of<PlayerPunchedEvent>(), e => e.puncher == 1 && e.onlineIndex == 0);
            Assert.False(game.controllers[1].ragdolling);
            run.AssertNoExceptions();
        }
    }

    // A knockdown is for good: the seat never gets up, keeps the score it had, and a ghost rises under it. A bot's ghost
    // chases the nearest goober standing; a player's stays put until its stick moves it. A ghost that knocks a goober
    // down scores 200 for its owner, and with everyone down the round ends before its time limit.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ADownedSeatsGhostKnocksDownForItsOwner(bool bot)
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            GameManager_ChasingGhosts game = StartChasingGhosts(run, bot);
            int owner = bot ? 1 : 0, victim = 1 - owner;
            Assert.True(run.Until(() => game.gameTime > 0.5f, 1f));
            game.controllers[owner].EnterRagdoll(Vector3.up * 5f, false);
            Assert.True(run.Until(() => game.ghosts[owner] != null, 0.5f));
            int kept = game.scores[owner];
            Assert.Equal(TimeScore(game, game.gameTime), game.scores[victim]);
            Transform ghost = game.ghosts[owner].transform;
            Assert.InRange(ghost.position.y, -3.73f, -3f);

            if (bot)
                Assert.True(run.Until(() => game.controllers[victim].ragdolling, 3f));
            else
            {
                Vector3 from = ghost.position;
                Assert.False(run.Until(() => game.controllers[victim].ragdolling, 0.8f));
                Assert.Equal(from.x, ghost.position.x);
                Assert.Equal(from.z, ghost.position.z);
                Rewired.ReInput.players.GetPlayer(0).SetAxis("Left Stick X", 1f);
                Assert.True(run.Until(() => game.controllers[victim].ragdolling, 0.5f));
                Rewired.ReInput.players.GetPlayer(0).SetAxis("Left Stick X", 0f);
                Assert.True(ghost.position.x > from.x + 2f);
            }
            Assert.True(run.Until(() => PlayerManager.scoreConfirmations.ContainsKey(0), 2f));
            Assert.Equal(new[] { owner }, log.Of<BubbleBumper_Pickup>().Select(e => e.onlineIndex));
            Assert.Equal(kept + 200, PlayerManager.scoreConfirmations[0][owner]);
            Assert.True(game.controllers[owner].ragdolling);
            Assert.True(game.gameTime < game.timeLimit);
            run.AssertNoExceptions();
        }
    }
}
