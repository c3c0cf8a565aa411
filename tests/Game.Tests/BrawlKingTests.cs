using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BrawlKingTests
{
    // From the start: the lobby picks Brawl King alone; seat 0 runs for the crown and punches about the middle, the bots
    // go for the crown and then chase and hit whoever holds it. The first goober to touch the pickup is crowned, and
    // after that the crown goes only to one who punched or kicked its holder. Each seat confirms 50 for each second it
    // held the crown up to the time limit (at most 1000; a seat crowned only after the limit has none), and together they
    // held it from the first crowning to the limit.
    [Fact]
    public void ARoundOfBrawlKingScoresTheTimeEachSeatHeldTheCrownFromTheLobby()
    {
        using (var run = HostRun.Game("brawlking.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("BrawlKing"), 60f));
            var game = (GameManager_BrawlKing)GameManagerBase.instance;
            float crownedAt = -1f;
            var heldInTime = new HashSet<int>();
            Assert.True(run.Until(() =>
            {
                if (crownedAt < 0f && game.crowned != -1) crownedAt = game.gameTime;
                if (game.crowned != -1 && game.gameTime < game.timeLimit - 0.1f) heldInTime.Add(game.crowned);
                return PlayerManager.scoreConfirmations.ContainsKey(0);
            }, 150f));
            var confirmed = PlayerManager.scoreConfirmations[0];

            Assert.Contains(log.Of<PlayerPunchEvent>(), e => e.onlineIndex == 0);
            Assert.False(game.collectable.activeSelf);
            int holder = -1;
            var hits = new List<(int puncher, int punchee)>();
            var holders = new HashSet<int>();
            foreach (Bolt.Event e in log.events)
            {
                if (e is PlayerPunchedEvent p) hits.Add((p.puncher, p.onlineIndex));
                else if (e is PlayerKickedEvent k) hits.Add((k.puncher, k.onlineIndex));
                else if (e is Game_TriggerAction crown)
                {
                    Assert.True(holder == -1 ? hits.Count == 0 : hits.Contains((crown.onlineIndex, holder)), "crowned " + crown.onlineIndex + " without a hit on " + holder);
                    holder = crown.onlineIndex;
                    holders.Add(holder);
                }
            }
            Assert.Equal(game.crowned, holder);
            Assert.InRange(game.scoreTimes.Sum(), game.timeLimit - crownedAt - 0.06f, game.timeLimit - crownedAt + 0.06f);
            for (int i = 0; i < 4; i++)
            {
                Assert.True(game.scoreTimes[i] > 0f ? holders.Contains(i) : !heldInTime.Contains(i));
                Assert.Equal(System.Math.Min(1000, Mathf.RoundToInt(game.scoreTimes[i] * 50)), confirmed[i]);
            }
            run.AssertNoExceptions();
        }
    }

    // Boots to the lobby and starts Brawl King with two seats, players who do nothing, and returns its manager once the
    // round has started.
    private static GameManager_BrawlKing StartBrawlKing(HostRun run)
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
        state.nextGame = 24;
        GamesManager.instance.LoadNextGame();
        Assert.True(run.Until(() => HostRun.InScene("BrawlKing"), 10f));
        var game = (GameManager_BrawlKing)GameManagerBase.instance;
        Assert.True(run.Until(() => game.gameStarted, 10f));
        return game;
    }

    // The first goober to touch the pickup is crowned: the pickup goes, the holder can no longer punch or kick, and a
    // second touch changes nothing. A punch or a kick on the holder passes the crown to the hitter, and the holder that
    // was hit gets its punch and kick back; a hit on the hitter, who now holds it, passes it back.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheCrownGoesToTheFirstTouchThenToWhoeverHitsItsHolder(bool kick)
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            GameManager_BrawlKing game = StartBrawlKing(run);
            NetworkedGooberController first = game.controllers[1], second = game.controllers[0];
            first.transform.position = game.collectable.transform.position + new Vector3(0f, -1f, 0.5f);
            Assert.True(run.Until(() => game.crowned == 1, 0.5f));
            second.transform.position = game.collectable.transform.position + new Vector3(0f, -1f, -0.5f);
            Assert.False(run.Until(() => game.crowned != 1, 0.5f));
            Assert.Equal(new[] { 1 }, log.Of<Game_TriggerAction>().Select(e => e.onlineIndex));
            Assert.False(game.collectable.activeSelf);
            ControllerPlayer holder = first.GetComponent<ControllerPlayer>();
            Assert.False(holder.enablePunch || holder.enableKick);
            Assert.InRange(Vector3.Distance(game.crown.transform.position, first.ragdoll.muscles[0].joint.transform.position + game.crownOffset), 0f, 0.01f);

            if (kick) first.Kicked(Vector3.up, 0);
            else first.Punched(Vector3.up, false, 0);
            Assert.True(run.Until(() => game.crowned == 0, 0.5f));
            Assert.True(holder.enablePunch && holder.enableKick);
            Assert.False(second.GetComponent<ControllerPlayer>().enablePunch);
            second.Punched(Vector3.up, false, 1);
            Assert.True(run.Until(() => game.crowned == 1, 0.5f));
            Assert.Equal(new[] { 1, 0, 1 }, log.Of<Game_TriggerAction>().Select(e => e.onlineIndex));
            run.AssertNoExceptions();
        }
    }

    // Nobody scores before the crown is taken. The holder scores 50 a second (0.5 s gives 25), but only until the time
    // limit: a holder past 20 s is shown 1000 and confirmed 1000, with nothing added after the limit.
    [Fact]
    public void TheHolderScores50ASecondUntilTheTimeLimitAndAtMost1000()
    {
        using (var run = new HostRun(""))
        {
            GameManager_BrawlKing game = StartBrawlKing(run);
            Assert.False(run.Until(() => false, 0.5f));
            Assert.All(game.scores, s => Assert.Equal(0, s));
            game.RecieveCrownedEvent(1);
            Assert.False(run.Until(() => false, 0.5f));
            Assert.Equal(new[] { 0, 25, 0, 0 }, game.scores);

            game.scoreTimes[1] = 19.5f;
            game.gameTime = game.timeLimit - 1f;
            Assert.True(run.Until(() => PlayerManager.scoreConfirmations.ContainsKey(0), 2f));
            Assert.Equal(new[] { 0, 1000, 0, 0 }, PlayerManager.scoreConfirmations[0]);
            Assert.Equal(1000, PlayerManager.instance.networkData.state.gameScores[1]);
            Assert.InRange(game.scoreTimes[1], 20.4f, 20.56f);
            run.AssertNoExceptions();
        }
    }
}
