using System.Linq;
using UnityEngine;
using Xunit;

public class SlipperySprintTests
{
    // From the start: the lobby picks Slippery Sprint alone; seat 0 runs one lap along the rails, through checkpoints
    // 0, 1, 2 and 0 again, and the bots follow their waypoints lap after lap. The first checkpoint scores nothing, every
    // next one in order scores 150, so seat 0's lap is worth 450; the round confirms those scores at its time limit.
    [Fact]
    public void ALapOfSlipperySprintScores150ACheckpointFromTheLobby()
    {
        using (var run = HostRun.Game("slippery-sprint.txt"))
        {
            EventLog log = EventLog.Start();
            var confirmed = run.UntilConfirmed("SlipperySprint");
            var game = (GameManager_SlipperySprint)GameManagerBase.instance;
            Assert.True(game.gameTime > game.timeLimit);
            var advances = log.Of<BubbleBumper_Pickup>().ToList();
            Assert.Equal(3, advances.Count(a => a.onlineIndex == 0));
            Assert.Equal(0, game.checkpoints[0]);
            for (int i = 0; i < 4; i++)
                Assert.Equal(System.Math.Min(1000, 150 * advances.Count(a => a.onlineIndex == i)), confirmed[i]);
            run.AssertNoExceptions();
        }
    }

    // Seat 0 goes through the gates out of order: the first is only noted, and only 0 -> 1 -> 2 -> 0 scores (150 each);
    // a bot that goes through a gate out of order is sent back to the waypoint after that gate (0, 5 or 9).
    [Fact]
    public void OnlyCheckpointsInOrderScoreAndABotOutOfOrderGoesBackToItsWaypoint()
    {
        using (var run = new HostRun(""))
        {
            var game = Start(run, 1);
            NetworkedGooberController seat = game.controllers[0];
            int[] gates = { 1, 0, 2, 1, 0, 1, 2, 0 };
            int[] scores = { 0, 0, 150, 150, 300, 450, 600, 750 };
            for (int i = 0; i < gates.Length; i++)
            {
                seat.transform.position = game.checkpointTransforms[gates[i]].transform.position;
                run.Until(() => false, 0.2f);
                Assert.Equal(scores[i], game.scores[0]);
            }
            Assert.Equal(0, game.checkpoints[0]);

            int[] last = { 1, 2, 0 }, waypoint = { 0, 5, 9 };
            for (int gate = 0; gate < 3; gate++)
            {
                game.checkpoints[1] = last[gate];
                game.ReachedCheckpoint(gate, 1);
                Assert.Equal(waypoint[gate], AI.instance.currentWaypoint[1]);
                Assert.Equal(last[gate], game.checkpoints[1]);
            }
            run.AssertNoExceptions();
        }
    }

    // A seat that slides into the pit falls into the "Respawn" trigger and is knocked down; after a second down it is
    // back on its feet at its last checkpoint, or at checkpoint 0 when it has none yet.
    [Theory]
    [InlineData(-1, 0)]
    [InlineData(2, 2)]
    public void ASeatInThePitIsBackAtItsLastCheckpointASecondLater(int last, int respawnsAt)
    {
        using (var run = new HostRun(""))
        {
            var game = Start(run, 0);
            NetworkedGooberController seat = game.controllers[0];
            game.checkpoints[0] = last;
            seat.transform.position = new Vector3(0f, 0.05f, 0f);
            Assert.True(run.Until(() => seat.ragdolling, 3f));
            Assert.False(run.Until(() => !seat.ragdolling, 0.9f));
            Assert.True(run.Until(() => !seat.ragdolling, 0.3f));
            Assert.Equal(game.checkpointTransforms[respawnsAt].transform.position, seat.transform.position);
            run.AssertNoExceptions();
        }
    }

    // Slippery Sprint from the lobby's seats: seat 0 a player, and seat 1 a bot when there are bots.
    private static GameManager_SlipperySprint Start(HostRun run, int bots)
    {
        Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
        INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
        state.bots = bots;
        state.totalPlayers = 1;
        for (int i = 0; i < 4; i++)
        {
            PlayerManager.instance.players[i].isAI = i > 0;
            PlayerManager.instance.players[i].isEnabled = i <= bots;
        }
        state.nextGame = 13;
        GamesManager.instance.LoadNextGame();
        Assert.True(run.Until(() => HostRun.InScene("SlipperySprint"), 10f));
        var game = (GameManager_SlipperySprint)GameManagerBase.instance;
        Assert.True(run.Until(() => game.gameStarted, 10f));
        return game;
    }
}
