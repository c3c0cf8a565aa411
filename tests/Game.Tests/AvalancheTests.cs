using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class AvalancheTests
{
    // From the start: the lobby picks Avalanche alone; seat 0 runs down the mountainside, jumping, for 10 s and stops,
    // the bots run from ledge to ledge. The avalanche comes down behind them and downs whoever it reaches (its launch is
    // 40 up); each seat confirms the time score of when it went down, and 1000 if it never did.
    [Fact]
    public void ARoundOfAvalancheScoresTheTimeEachSeatOutranTheAvalancheFromTheLobby()
    {
        using (var run = HostRun.Game("avalanche.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("Avalanche"), 60f));
            var game = (GameManager_Avalanche)GameManagerBase.instance;
            var standing = new float[4];
            var down = new float[4];
            List<int> confirmed = run.UntilConfirmedNotingDowns(game.controllers, standing, down);

            Assert.Contains(log.Of<PlayerJumpEvent>(), e => e.onlineIndex == 0);
            Assert.True(standing[0] > 10f, "seat 0 was caught at " + standing[0]);
            Assert.True(game.AllDead() || game.gameTime > game.timeLimit);
            for (int i = 0; i < 4; i++)
            {
                if (down[i] <= standing[i])
                {
                    Assert.Equal(1000, confirmed[i]);
                    continue;
                }
                Assert.Contains(log.Of<PlayerDieEvent>(), e => e.onlineIndex == i && e.ragdollForce.y == 40f);
                Assert.InRange(confirmed[i], HostRun.TimeScore(game, standing[i]), HostRun.TimeScore(game, down[i]));
            }
            run.AssertNoExceptions();
        }
    }

    // Boots to the lobby and starts the game of that index with a seat for each entry (true: a bot, false: a player who
    // does nothing), and returns its manager once the round's clock runs.
    internal static T StartRound<T>(HostRun run, int gameIndex, string scene, params bool[] bots) where T : GameManagerBase
    {
        Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
        INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
        state.gameMode = GamesManager.GAMEMODE_ADVENTURE;
        state.bots = bots.Contains(true) ? 2 : 0;
        state.totalPlayers = bots.Count(b => !b);
        for (int i = 0; i < 4; i++)
        {
            PlayerManager.instance.players[i].isAI = i < bots.Length && bots[i];
            PlayerManager.instance.players[i].isEnabled = i < bots.Length;
        }
        state.nextGame = gameIndex;
        GamesManager.instance.LoadNextGame();
        Assert.True(run.Until(() => HostRun.InScene(scene), 10f));
        var game = (T)GameManagerBase.instance;
        Assert.True(run.Until(() => game.gameTime > 0f, 10f));
        return game;
    }

    private static GameManager_Avalanche StartAvalanche(HostRun run)
    {
        return StartRound<GameManager_Avalanche>(run, 21, "Avalanche", false, false);
    }

    // From the start the camera root goes down at cameraSpeed (10 a second), the avalanche with it. It reaches the two
    // seats standing at their spawns and downs each with a launch of 40 up and up to 40 to the side; with everyone dead
    // the round ends before its time limit, each seat confirming the score it had when the avalanche reached it.
    [Fact]
    public void TheAvalancheComesDownWithTheCameraAndDownsWhoeverItReaches()
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            GameManager_Avalanche game = StartAvalanche(run);
            Transform root = Camera.main.transform.root;
            float top = root.position.y - game.cameraSpeed * game.gameTime;
            var scores = new int[2];
            Assert.True(run.Until(() =>
            {
                for (int i = 0; i < 2; i++)
                    if (!game.controllers[i].dead) scores[i] = game.scores[i];
                return game.AllDead();
            }, 5f));
            Assert.Equal(top + game.cameraSpeed * game.gameTime, root.position.y, 2);
            Assert.All(log.Of<PlayerDieEvent>(), e =>
            {
                Assert.Equal(40f, e.ragdollForce.y);
                Assert.InRange(e.ragdollForce.x, -40f, 40f);
                Assert.InRange(e.ragdollForce.z, -40f, 40f);
            });
            Assert.Equal(new[] { 0, 1 }, log.Of<PlayerDieEvent>().Select(e => e.onlineIndex).OrderBy(i => i));

            Assert.True(run.Until(() => PlayerManager.scoreConfirmations.ContainsKey(0), 2f));
            Assert.True(game.gameTime < game.timeLimit);
            Assert.Equal(new List<int> { scores[0], scores[1], 0, 0 }, PlayerManager.scoreConfirmations[0]);
            Assert.All(scores, s => Assert.True(s > 0));
            run.AssertNoExceptions();
        }
    }

    // With the avalanche held still: a standing seat scores gameTime / (timeLimit - 0.5) of 1000; a seat knocked down
    // keeps its score while it is down and scores again once up; a dead seat keeps its score for good. A seat down but
    // not dead does not end the round, and at the time limit a standing seat confirms 1000.
    [Fact]
    public void AStandingSeatScoresTimeADownedOneKeepsItsScoreAndTheLimitEndsTheRound()
    {
        using (var run = new HostRun(""))
        {
            GameManager_Avalanche game = StartAvalanche(run);
            game.cameraSpeed = 0f;
            Assert.True(run.Until(() => game.gameTime > 1f, 5f));
            Assert.Equal(HostRun.TimeScore(game, game.gameTime), game.scores[1]);

            game.controllers[1].DoEnterRagdoll(Vector3.up);
            run.Until(() => false, 0.1f);
            int knocked = game.scores[1];
            game.controllers[0].Die(Vector3.up);
            run.Until(() => false, 0.1f);
            int dead = game.scores[0];
            Assert.False(run.Until(() => game.scores[1] != knocked || PlayerManager.scoreConfirmations.ContainsKey(0), 0.5f));
            Assert.True(run.Until(() => !game.controllers[1].ragdolling, 15f));
            run.Until(() => false, 0.1f);
            Assert.Equal(HostRun.TimeScore(game, game.gameTime), game.scores[1]);

            game.gameTime = game.timeLimit - 0.1f;
            Assert.True(run.Until(() => PlayerManager.scoreConfirmations.ContainsKey(0), 2f));
            Assert.Equal(new List<int> { dead, 1000, 0, 0 }, PlayerManager.scoreConfirmations[0]);
            Assert.True(game.gameTime > game.timeLimit);
            run.AssertNoExceptions();
        }
    }
}
