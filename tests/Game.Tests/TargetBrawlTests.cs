using System.Linq;
using UnityEngine;
using Xunit;

public class TargetBrawlTests
{
    // From the start: the lobby picks Target Brawl alone with bots on; seat 0 walks into the targets and punches, the
    // bots run at them. A target that a goober runs into takes its colour and owner, and at the time limit each seat
    // confirms 1000 / 10 targets x 3 = 300 for each target it owns, at most 1000.
    [Fact]
    public void ARoundOfTargetBrawlScoresTheTargetsEachSeatOwnsFromTheLobby()
    {
        using (var run = HostRun.Game("targetbrawl.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("TargetBrawl"), 60f));
            var game = (GameManager_TargetBrawl)GameManagerBase.instance;
            var confirmed = run.UntilConfirmed("TargetBrawl");

            Assert.True(game.gameTime > game.timeLimit);
            Assert.NotEqual(0, OptionsManager.instance.aiSettings);
            Assert.Contains(log.Of<PlayerPunchEvent>(), e => e.onlineIndex == 0);
            Assert.Contains(log.Of<TileBrawl_TargetEvent>(), e => e.onlineIndex == 0);
            foreach (TargetVFX target in game.targets.Where(t => t.owner != -1))
                Assert.Equal(PlayerManager.instance.players[target.owner].playerColor, target.r.material.color);
            for (int i = 0; i < 4; i++)
                Assert.Equal(System.Math.Min(1000, 300 * game.targets.Count(t => t.owner == i)), confirmed[i]);
            run.AssertNoExceptions();
        }
    }

    // Boots to the lobby and starts Target Brawl with the given number of seats, all players who do nothing, and the
    // bots setting; returns its manager once the round has started.
    private static GameManager_TargetBrawl StartTargetBrawl(HostRun run, int seats, int bots)
    {
        Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
        INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
        state.gameMode = GamesManager.GAMEMODE_ADVENTURE;
        state.bots = bots;
        state.totalPlayers = seats;
        for (int i = 0; i < 4; i++)
        {
            PlayerManager.instance.players[i].isAI = false;
            PlayerManager.instance.players[i].isEnabled = i < seats;
        }
        state.nextGame = 17;
        GamesManager.instance.LoadNextGame();
        Assert.True(run.Until(() => HostRun.InScene("TargetBrawl"), 10f));
        var game = (GameManager_TargetBrawl)GameManagerBase.instance;
        Assert.True(run.Until(() => game.gameStarted, 10f));
        return game;
    }

    // A hit claims a target only when the target's colour differs from the hitter's: an unowned target or another
    // seat's changes hands, takes the colour and glows; the hitter's own does not glow again, and a target that
    // already shows the hitter's colour without being owned stays unowned.
    [Theory]
    [InlineData(-1, 0)]
    [InlineData(1, 0)]
    [InlineData(0, 0)]
    [InlineData(-2, -1)]
    public void AHitClaimsOnlyATargetOfAnotherColour(int before, int after)
    {
        using (var run = new HostRun(""))
        {
            GameManager_TargetBrawl game = StartTargetBrawl(run, 2, 0);
            TargetVFX target = game.targets[3];
            Color mine = PlayerManager.instance.players[0].playerColor;
            if (before >= 0)
                game.SendTileEvent(before, 3);
            if (before == -2)
                target.r.material.color = mine;
            Assert.False(run.Until(() => false, 1f));
            Assert.Equal(0f, target.r.material.GetFloat("_GlowStrength"));

            game.SendTileEvent(0, 3);
            Assert.False(run.Until(() => false, 0.1f));
            Assert.Equal(after, target.owner);
            Assert.Equal(mine, target.r.material.color);
            Assert.Equal(before != 0 && before != -2, target.r.material.GetFloat("_GlowStrength") > 0f);
            run.AssertNoExceptions();
        }
    }

    // Each owned target scores 1000 / 10 targets times a factor, at most 1000 a seat: with bots off the factor follows
    // the number of seats (1.5 for two, 2.25 for three, 3 for four, nothing alone); with bots on it is 3.
    [Theory]
    [InlineData(0, 1, 3, 0)]
    [InlineData(0, 2, 3, 450)]
    [InlineData(0, 3, 3, 675)]
    [InlineData(0, 4, 3, 900)]
    [InlineData(2, 2, 4, 1000)]
    public void EachOwnedTargetScoresByTheBotsSettingAndTheSeats(int bots, int seats, int owned, int score)
    {
        using (var run = new HostRun(""))
        {
            GameManager_TargetBrawl game = StartTargetBrawl(run, seats, bots);
            Assert.Equal(seats, game.numPlayers);
            for (int i = 0; i < owned; i++)
                game.SendTileEvent(0, i);
            Assert.True(run.Until(() => game.targets[owned - 1].owner == 0, 1f));
            Assert.False(run.Until(() => false, 0.1f));
            Assert.Equal(score, game.scores[0]);
            Assert.All(game.scores.Skip(1), s => Assert.Equal(0, s));
            run.AssertNoExceptions();
        }
    }
}
