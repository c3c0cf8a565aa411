using System.Linq;
using UnityEngine;
using Xunit;

public class PaintBallsTests
{
    // From the start: the lobby picks Paint Balls alone; seat 0 rolls its bubble to and fro over the targets in front of
    // its spawn and dashes, the bots roll to random targets. A ball within reach of a target claims it, and it takes the
    // ball's colour; every target of a seat's colour scores 150, and the round confirms those scores at its time limit.
    [Fact]
    public void ARoundOfPaintBallsScores150ATargetOfTheSeatsColourFromTheLobby()
    {
        using (var run = HostRun.Game("paintballs.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => GameManagerBase.instance is GameManager_PaintBalls g && g.targets.Any(t => t.owner == 0), 60f),
                "seat 0 claimed no target");
            var game = (GameManager_PaintBalls)GameManagerBase.instance;
            Assert.True(run.Until(() => game.gameOver, 60f));
            var owned = new int[4];
            foreach (TargetVFX target in game.targets)
                for (int i = 0; i < 4; i++)
                    if (target.r.material.color == PlayerManager.instance.players[i].playerColor) owned[i]++;
            var confirmed = run.UntilConfirmed("PaintBalls");
            for (int i = 0; i < 4; i++)
            {
                Assert.Contains(log.Of<TileBrawl_TargetEvent>(), e => e.onlineIndex == i);
                Assert.Equal(System.Math.Min(1000, 150 * owned[i]), confirmed[i]);
            }
            run.AssertNoExceptions();
        }
    }

    // A round of Paint Balls with seat 0 and seat 1 at the controls and no input: the balls stay at their spawns.
    private static GameManager_PaintBalls Round(HostRun run)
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
        state.nextGame = 3;
        GamesManager.instance.LoadNextGame();
        Assert.True(run.Until(() => GameManagerBase.instance is GameManager_PaintBalls g && g.gameStarted, 20f));
        return (GameManager_PaintBalls)GameManagerBase.instance;
    }

    // A claim changes a target only when the target's colour is not already the claimer's: the owner follows the colour,
    // so a target painted in seat 0's colour stays seat 1's when seat 0 claims it.
    [Theory]
    [InlineData(-1, -1, 0)]
    [InlineData(1, 1, 0)]
    [InlineData(0, 1, 1)]
    public void AClaimTakesATargetOfAnotherColourOnly(int colourOf, int owner, int ownerAfter)
    {
        using (var run = new HostRun(""))
        {
            GameManager_PaintBalls game = Round(run);
            TargetVFX target = game.targets[4];
            if (colourOf >= 0) target.r.material.color = PlayerManager.instance.players[colourOf].playerColor;
            target.owner = owner;
            game.SendTileEvent(0, target.index);
            run.Until(() => false, 0.2f);
            Assert.Equal(ownerAfter, target.owner);
            Assert.Equal(PlayerManager.instance.players[0].playerColor, target.r.material.color);
            Assert.Equal(ownerAfter == 0 ? 150 : 0, game.scores[0]);
            run.AssertNoExceptions();
        }
    }

    // Each owned target is worth 150 to its owner, up to 1000.
    [Theory]
    [InlineData(2, 300)]
    [InlineData(7, 1000)]
    public void EachOwnedTargetScores150UpTo1000(int targets, int score)
    {
        using (var run = new HostRun(""))
        {
            GameManager_PaintBalls game = Round(run);
            foreach (TargetVFX target in game.targets.Take(targets)) target.owner = 1;
            run.Until(() => false, 0.1f);
            Assert.Equal(new[] { 0, score, 0, 0 }, game.scores.ToArray());
        }
    }

    // A ball that falls below −15 is put back at its seat's spawn, and its smoothed proxy with it.
    [Fact]
    public void ABallThatFallsBelowMinus15IsBackAtItsSpawn()
    {
        using (var run = new HostRun(""))
        {
            GameManager_PaintBalls game = Round(run);
            NetworkedBubbleControllerBehaviour ball = game.controllers[1];
            ball.transform.position = new Vector3(30f, -14.9f, 30f);
            ball.proxy.transform.position = ball.transform.position;
            Assert.True(run.Until(() => ball.transform.position.y > 0f, 0.5f));
            Vector3 spawn = game.spawns[1].position;
            Assert.True(Vector3.Distance(spawn, ball.transform.position) < 0.5f, ball.transform.position.ToString());
            Assert.True(Vector3.Distance(spawn, ball.proxy.transform.position) < 0.5f, ball.proxy.transform.position.ToString());
            run.AssertNoExceptions();
        }
    }
}
