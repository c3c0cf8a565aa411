using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RollingRacersTests
{
    // From the start: the lobby picks Rolling Racers alone; seat 0 rolls into the ball opposite and dashes, the bots chase
    // the balls near the centre (their inputs go out as PhysicsInputCommand). Every fall below −15 puts the ball back at
    // its spawn and, with four seats, costs the faller 25 and gives the ball that last touched it 150; the round
    // confirms those scores (each held within 0..1000 as it comes) at its time limit.
    [Fact]
    public void ARoundOfRollingRacersScoresEachFallForItsLastToucherFromTheLobby()
    {
        using (var run = HostRun.Game("rollingracers.txt"))
        {
            EventLog log = EventLog.Start();
            List<int> confirmed = run.UntilConfirmed("RollingRacers");
            AssertFallsScored(log, confirmed);
            Assert.Contains(log.Of<PhysicsInputCommand>(), e => e.onlineIndex == 1 && e.inputDir != Vector2.zero);
            run.AssertNoExceptions();
        }
    }

    // Four seats: each fall is the faller's −25, then the last toucher's +150 when another ball touched it; the
    // confirmed scores are the events sent before the confirmation added up, each seat held within 0..1000 as they come.
    internal static void AssertFallsScored(EventLog log, List<int> confirmed)
    {
        List<PlayerScoreEvent> events = log.events.TakeWhile(e => !(e is Game_ScoreConfirmationEvent)).OfType<PlayerScoreEvent>().ToList();
        Assert.Contains(events, e => e.score == 150);
        var expected = new int[4];
        for (int k = 0; k < events.Count; k++)
        {
            PlayerScoreEvent e = events[k];
            if (e.score == 150) Assert.True(events[k - 1].score == -25 && events[k - 1].onlineIndex != e.onlineIndex);
            else Assert.Equal(-25, e.score);
            expected[e.onlineIndex] = Mathf.Clamp(expected[e.onlineIndex] + e.score, 0, 1000);
        }
        Assert.Equal(expected, confirmed.ToArray());
    }

    // A round of a bumper-ball game (its index in the games table) with the first `players` seats at the controls and
    // no input: the balls sit at their spawns on a ring, 7 from the centre.
    internal static dynamic Round(HostRun run, int game, int players)
    {
        Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
        INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
        state.gameMode = GamesManager.GAMEMODE_ADVENTURE;
        state.bots = 0;
        state.totalPlayers = players;
        for (int i = 0; i < 4; i++)
        {
            PlayerManager.instance.players[i].isAI = false;
            PlayerManager.instance.players[i].isEnabled = i < players;
        }
        state.nextGame = game;
        GamesManager.instance.LoadNextGame();
        string scene = GamesManager.instance.games[game].sceneName;
        Assert.True(run.Until(() => HostRun.InScene(scene) && GameManagerBase.instance.gameStarted, 20f));
        return GameManagerBase.instance;
    }

    // Seat 1's ball rolls into seat 0's: the two explode where they meet and each is the other's last toucher for 3 s,
    // after which the touch is forgotten.
    [Theory]
    [InlineData(11)]
    [InlineData(15)]
    public void BallsThatMeetExplodeAndMarkEachOtherForThreeSeconds(int game)
    {
        using (var run = new HostRun(""))
        {
            dynamic round = Round(run, game, 2);
            Rigidbody ball = round.controllers[1].r;
            ball.velocity = (round.controllers[0].transform.position - ball.position).normalized * 10f;
            Assert.True(run.Until(() => round.lastTouched[0] == 1, 1f));
            Assert.Equal(0, round.lastTouched[1]);
            Assert.InRange((float)round.lastTouchedTimer[1], 2.5f, 3f);
            Assert.Contains(Object.FindObjectsOfType<ScreenShaker>(), s => s.name == "Explosion(Clone)");

            ball.position = round.spawns[1].position;
            ball.velocity = Vector3.zero;
            round.controllers[0].r.velocity = Vector3.zero;
            Assert.True(run.Until(() => round.lastTouched[0] == -1, 3.2f));
            Assert.Equal(-1, round.lastTouched[1]);
            run.AssertNoExceptions();
        }
    }

    // Seat 1's ball, holding 100, drops below −15 and is back at its spawn, and no bot's target for 2 s. With
    // fewer than four seats only its last toucher (seat 0) scores, +100; with four it loses 25 and its last toucher
    // gains 150, and it loses 25 all the same when no ball touched it in the last 3 s.
    [Theory]
    [InlineData(11, 2, true, 100, 100)]
    [InlineData(11, 4, true, 150, 75)]
    [InlineData(11, 4, false, 0, 75)]
    [InlineData(15, 2, true, 100, 100)]
    [InlineData(15, 4, true, 150, 75)]
    public void AFallScoresForTheLastToucher(int game, int players, bool touched, int toucher, int faller)
    {
        using (var run = new HostRun(""))
        {
            dynamic round = Round(run, game, players);
            Assert.True(run.Until(() => (bool)round.validTargets[1], 3f));
            round.scores[1] = 100;
            if (touched)
            {
                round.lastTouched[1] = 0;
                round.lastTouchedTimer[1] = 3f;
            }
            Transform ball = round.controllers[1].transform;
            ball.position = new Vector3(30f, -14.9f, 30f);
            Assert.True(run.Until(() => ball.position.y > 0f, 0.5f));
            Assert.True(Vector3.Distance(round.spawns[1].position, ball.position) < 0.5f, ball.position.ToString());
            Assert.False((bool)round.validTargets[1]);
            Assert.Equal(new[] { toucher, faller }, new[] { (int)round.scores[0], (int)round.scores[1] });
            run.AssertNoExceptions();
        }
    }

    // A seat's input for a physics frame, sent to everyone, is kept by its ball under that frame; the first for a frame
    // stands.
    [Fact]
    public void APhysicsInputCommandIsKeptByItsBallUnderItsFrame()
    {
        using (var run = new HostRun(""))
        {
            var game = (GameManager_RollingRacers)Round(run, 11, 2);
            int frame = PhysicsManager.instance.currentFrame + 50;
            foreach (float x in new[] { 0.5f, -1f })
            {
                PhysicsInputCommand command = PhysicsInputCommand.Create(Bolt.GlobalTargets.Everyone);
                command.onlineIndex = 1;
                command.frame = frame;
                command.inputDir = new Vector2(x, -1f);
                command.dash = x > 0f;
                command.Send();
            }
            run.Until(() => false, 0.1f);
            PhysicsInputState stored = game.controllers[1].localInputs[frame];
            Assert.Equal(new Vector2(0.5f, -1f), stored.inputDir);
            Assert.True(stored.dash);
            Assert.False(game.controllers[0].localInputs.ContainsKey(frame));
            run.AssertNoExceptions();
        }
    }
}
