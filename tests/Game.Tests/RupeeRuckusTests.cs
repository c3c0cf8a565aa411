using System.Linq;
using UnityEngine;
using Xunit;

public class RupeeRuckusTests
{
    // From the start: the lobby picks Rupee Ruckus alone; seat 0 steps into the shrubs swinging its sword (the bots may
    // cut the shrubs in its way or knock it down), the bots walk from shrub to shrub swinging theirs. Every shrub cut with a gem in it scores 50 for the seat that cut it, and the
    // round confirms those scores at its time limit.
    [Fact]
    public void ARoundOfRupeeRuckusScores50AGemFromTheLobby()
    {
        using (var run = HostRun.Game("rupee-ruckus.txt"))
        {
            EventLog log = EventLog.Start();
            var confirmed = run.UntilConfirmed("RupeeRuckus");
            var game = (GameManager_RupeeRuckus)GameManagerBase.instance;
            Assert.True(game.gameTime > game.timeLimit);
            var cuts = log.Of<Game_CutShrubEvent>().ToList();
            Assert.Contains(log.Of<PlayerPunchEvent>(), e => e.onlineIndex == 0);
            Assert.Contains(cuts, c => !c.hasGem);
            for (int i = 0; i < 4; i++)
                Assert.Equal(System.Math.Min(1000, 50 * cuts.Count(c => c.onlineIndex == i && c.hasGem)), confirmed[i]);
            run.AssertNoExceptions();
        }
    }

    // Gems go in 45 of the scene's shrubs. A swing resolves half a second after the press: of the uncut shrubs in the
    // swinger's reach only the nearest is cut, a gem in it scores 50 and leaves a rupee above it, and a rival in reach
    // is knocked down. A swinger who is down when it resolves cuts nothing and knocks no one down.
    [Theory]
    [InlineData(50, false)]
    [InlineData(0, false)]
    [InlineData(50, true)]
    public void ASwingCutsTheNearestShrubInReachAndKnocksDownARival(int value, bool swingerDown)
    {
        using (var run = new HostRun(""))
        {
            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
            INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
            state.bots = 0;
            state.totalPlayers = 2;
            for (int i = 0; i < 4; i++)
            {
                PlayerManager.instance.players[i].isAI = false;
                PlayerManager.instance.players[i].isEnabled = i < 2;
            }
            state.nextGame = 12;
            GamesManager.instance.LoadNextGame();
            Assert.True(run.Until(() => HostRun.InScene("RupeeRuckus"), 10f));
            var game = (GameManager_RupeeRuckus)GameManagerBase.instance;
            Assert.True(run.Until(() => game.gameStarted, 10f));
            Assert.Equal(45, game.shrubs.Count(s => s.value == 50));
            Assert.All(game.shrubList, s => Assert.Equal(game.shrubList.IndexOf(s), s.index));

            // Seat 0 at its spawn facing the field, a shrub right before it, another a little further off to its right,
            // both in its reach, and seat 1 beside it, also in its reach.
            NetworkedGooberController swinger = game.controllers[0], rival = game.controllers[1];
            swinger.transform.position = new Vector3(-4.5f, 0f, -7f);
            rival.transform.position = new Vector3(-5.5f, 0f, -6.4f);
            Shrub near = game.shrubList[0], far = game.shrubList[1];
            near.transform.position = new Vector3(-4.5f, 0f, -5.6f);
            far.transform.position = new Vector3(-3.4f, 0f, -6f);
            near.value = value;
            Assert.True(run.Until(() => swinger.actionVolume.overlappingObjects.Contains(far.gameObject) && swinger.actionVolume.overlappingObjects.Contains(near.gameObject), 1f));

            Rewired.ReInput.players.GetPlayer(0).SetButton("X", true);
            run.Until(() => false, 0.1f);
            Rewired.ReInput.players.GetPlayer(0).SetButton("X", false);
            if (swingerDown) swinger.EnterRagdoll(Vector3.zero);
            Assert.False(run.Until(() => near.cut, 0.3f));
            Assert.Equal(!swingerDown, run.Until(() => near.cut, 0.3f));
            run.Until(() => false, 0.5f);

            Assert.False(far.cut);
            Assert.Equal(!swingerDown, rival.ragdolling);
            Assert.Equal(near.cut && value != 0 ? 50 : 0, game.scores[0]);
            Assert.Equal(near.cut && value != 0, Object.FindObjectsOfType<Transform>().Any(t => t.name.StartsWith("Rupee") && t.position == near.transform.position + Vector3.up));
            run.AssertNoExceptions();
        }
    }
}
