using System.Linq;
using UnityEngine;
using Xunit;

public class SpleefTests
{
    // From the start: the lobby picks Spleef alone; seat 0 jumps, runs off the floor's edge and, down, steers its
    // crosshair and drops heads, while the bots run over the crumbling blocks. Each seat confirms the time score of
    // when it went down (the limit's 1000 if it never did), plus 200 for each head of its own that hit a goober.
    [Fact]
    public void ARoundOfSpleefScoresTimeAliveAndHeadHitsFromTheLobby()
    {
        using (var run = HostRun.Game("spleef.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("Spleef"), 60f));
            var game = (GameManager_Spleef)GameManagerBase.instance;
            var standing = new float[4];
            var down = new float[4];
            var confirmed = run.UntilConfirmedNotingDowns(game.controllers, standing, down);

            Assert.True(game.AllPlayersAreDead() || game.gameTime > game.timeLimit);
            Assert.Contains(game.blocks, b => !b.gameObject.activeSelf);
            Assert.Contains(log.Of<PlayerJumpEvent>(), e => e.onlineIndex == 0);
            Assert.True(game.controllers[0].dead);
            Assert.Equal(0, game.crosshairs[0].GetComponent<CrosshairsBehaviour>().onlineIndex);
            Assert.True(run.Until(() => log.Of<Game_DropHeadEvent>().Any(e => e.onlineIndex == 0), 3f), "seat 0 dropped no head");
            for (int i = 0; i < 4; i++)
            {
                int hits = log.Of<BubbleBumper_Pickup>().Count(p => p.onlineIndex == i);
                int low = HostRun.TimeScore(game, standing[i]), high = down[i] > standing[i] ? HostRun.TimeScore(game, down[i]) : low;
                Assert.InRange(confirmed[i], System.Math.Min(1000, low + 200 * hits), System.Math.Min(1000, high + 200 * hits));
            }
            run.AssertNoExceptions();
        }
    }

    // Boots to the lobby and starts Spleef with seat 0 a player and a seat after it for each entry (true: a bot, false:
    // a player who does nothing), and returns its manager once the round's clock runs.
    private static GameManager_Spleef StartSpleef(HostRun run, params bool[] bots)
    {
        Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
        INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
        state.gameMode = GamesManager.GAMEMODE_ADVENTURE;
        state.bots = 2;
        state.totalPlayers = 1 + bots.Count(b => !b);
        for (int i = 0; i < 4; i++)
        {
            PlayerManager.instance.players[i].isAI = i > 0 && i <= bots.Length && bots[i - 1];
            PlayerManager.instance.players[i].isEnabled = i <= bots.Length;
        }
        state.nextGame = 14;
        GamesManager.instance.LoadNextGame();
        Assert.True(run.Until(() => HostRun.InScene("Spleef"), 10f));
        var game = (GameManager_Spleef)GameManagerBase.instance;
        Assert.True(run.Until(() => game.gameTime > 0f, 10f));
        return game;
    }

    private static DisappearingBlock BlockUnder(GameManager_Spleef game, Vector3 p)
    {
        return game.blocks.OrderBy(b => new Vector2(b.transform.position.x - p.x, b.transform.position.z - p.z).magnitude).First();
    }

    // A block that a goober stands on, or that a falling head lands on, crumbles a step a second (CrumblingTiles_TileEvent
    // 1, 2, 3) and is gone at the third. A goober left without floor falls below y = -7 and dies; with everyone down the
    // round ends before its time limit.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ABlockCrumblesInThreeStepsUnderWhatTouchesIt(bool head)
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            GameManager_Spleef game = StartSpleef(run);
            Vector3 at = head ? new Vector3(7f, 3f, 7f) : game.controllers[0].transform.position;
            if (head)
                BoltNetwork.Instantiate(BoltPrefabs.Networked_Falling_Head_Hazard, new HeadRockToken { onlineIndex = 0, scale = Vector3.one }, at, Quaternion.identity);
            DisappearingBlock block = BlockUnder(game, at);

            Assert.True(run.Until(() => !block.gameObject.activeSelf, 5f));
            Assert.Equal(new[] { 1, 2, 3 }, log.Of<CrumblingTiles_TileEvent>().Where(e => e.index == block.index).Select(e => e.numSteps));
            if (!head)
            {
                Assert.True(run.Until(() => game.controllers[0].dead, 5f));
                Assert.True(game.controllers[0].transform.position.y < -7f);
                Assert.True(run.Until(() => PlayerManager.scoreConfirmations.ContainsKey(0), 2f));
                Assert.True(game.gameTime < game.timeLimit);
            }
            run.AssertNoExceptions();
        }
    }

    // A standing seat scores gameTime / (timeLimit - 0.5) of 1000; one that goes down keeps the score it had. The round
    // confirms those scores at its time limit (a seat standing then has 1000), or as soon as everyone is down.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheScoreFollowsTimeStandingUntilTheLimitOrEveryoneIsDown(bool atTimeLimit)
    {
        using (var run = new HostRun(""))
        {
            GameManager_Spleef game = StartSpleef(run, false);
            Assert.True(run.Until(() => game.gameTime > 1f, 5f));
            Assert.Equal(HostRun.TimeScore(game, game.gameTime), game.scores[1]);
            int frozen = game.scores[1];
            game.controllers[1].Die(Vector3.up);
            Assert.False(run.Until(() => game.scores[1] != frozen, 1f));
            Assert.Equal(HostRun.TimeScore(game, game.gameTime), game.scores[0]);

            if (atTimeLimit)
                game.gameTime = game.timeLimit - 0.1f;
            else
                game.controllers[0].Die(Vector3.up);
            int standing = atTimeLimit ? 1000 : game.scores[0];
            Assert.True(run.Until(() => PlayerManager.scoreConfirmations.ContainsKey(0), 2f));
            Assert.Equal(new[] { standing, frozen, 0, 0 }, PlayerManager.scoreConfirmations[0]);
            Assert.Equal(atTimeLimit, game.gameTime > game.timeLimit);
            run.AssertNoExceptions();
        }
    }

    // A seat that goes down gets a crosshair at the middle of the floor. A player's follows its stick and drops a head on
    // a jump press; a bot's goes over a goober still standing and drops there. The head falls from headHeight under
    // the crosshair, sized within headScale, as the dropper's head; the seat drops no other for 2.5 s.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ADownedSeatSteersACrosshairAndDropsHeads(bool bot)
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            GameManager_Spleef game = StartSpleef(run, bot);
            int seat = bot ? 1 : 0, other = 1 - seat;
            game.controllers[seat].Die(Vector3.up);
            Assert.True(run.Until(() => game.crosshairs[seat] != null, 1f));
            Transform crosshair = game.crosshairs[seat].transform;
            Assert.Equal(seat, crosshair.GetComponent<CrosshairsBehaviour>().onlineIndex);
            Assert.Equal(Vector3.zero, crosshair.position);
            Assert.Null(game.crosshairs[other]);

            Rewired.Player pad = Rewired.ReInput.players.GetPlayer(0);
            if (bot)
            {
                Assert.True(run.Until(() => log.Of<Game_DropHeadEvent>().Any(), 2f));
                Vector3 target = game.controllers[other].transform.position;
                Assert.True(new Vector2(crosshair.position.x - target.x, crosshair.position.z - target.z).magnitude < 1f);
            }
            else
            {
                pad.SetAxis("Left Stick X", 1f);
                Assert.False(run.Until(() => false, 0.5f));
                pad.SetAxis("Left Stick X", 0f);
                Assert.True(crosshair.position.x > 3f && Mathf.Abs(crosshair.position.z) < 0.01f, crosshair.position.ToString());
                Assert.Empty(log.Of<Game_DropHeadEvent>());
                pad.SetButton("A", true);
                Assert.True(run.Until(() => log.Of<Game_DropHeadEvent>().Any(), 0.5f));
                pad.SetButton("A", false);
            }
            Assert.All(log.Of<Game_DropHeadEvent>(), e => Assert.Equal(seat, e.onlineIndex));
            Collectable head = Object.FindObjectsOfType<Collectable>().Single();
            Assert.Equal(seat, head.GetComponent<SetHeadColor>().player);
            Assert.InRange(head.transform.localScale.x, game.headScale.x, game.headScale.y);
            Assert.InRange(head.transform.position.y, game.headHeight - 1f, game.headHeight);
            Assert.Equal(crosshair.position.x, head.transform.position.x, 0.5f);
            Assert.Equal(crosshair.position.z, head.transform.position.z, 0.5f);

            if (!bot)
            {
                Assert.False(run.Until(() => false, 0.3f));
                pad.SetButton("A", true);
                Assert.False(run.Until(() => false, 0.2f));
                pad.SetButton("A", false);
                Assert.True(log.Of<Game_DropHeadEvent>().Count() > 1);
            }
            Assert.False(run.Until(() => Object.FindObjectsOfType<Collectable>().Length > 1, 2f));
            run.AssertNoExceptions();
        }
    }

    // A head that falls on a standing goober downs it and scores 200 for the seat that dropped it, with an explosion; on a
    // goober already down it scores nothing, and the goober stays down.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AHeadOnAStandingGooberScores200ForItsDropper(bool standing)
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            GameManager_Spleef game = StartSpleef(run, false);
            game.controllers[1].Die(Vector3.up);
            Assert.False(run.Until(() => false, 0.2f));
            int dropper = game.scores[1];
            NetworkedGooberController goober = game.controllers[0];
            if (!standing)
                goober.DoEnterRagdoll();
            BoltNetwork.Instantiate(BoltPrefabs.Networked_Falling_Head_Hazard, new HeadRockToken { onlineIndex = 1, scale = Vector3.one }, goober.transform.position + new Vector3(0f, 4f, 0f), Quaternion.identity);

            Assert.True(run.Until(() => goober.dead, 1.5f));
            Assert.Equal(standing ? new[] { 1 } : new int[0], log.Of<BubbleBumper_Pickup>().Select(e => e.onlineIndex));
            Assert.Equal(dropper + (standing ? 200 : 0), game.scores[1]);
            Assert.Equal(standing, Object.FindObjectsOfType<Transform>().Any(t => t.name == "Explosion(Clone)"));
            run.AssertNoExceptions();
        }
    }
}
