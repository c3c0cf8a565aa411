using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class JumpmanTests
{
    // From the start: the lobby picks Jumpman alone; seat 0 runs and jumps along the line the items fall on, the bots
    // chase them. The items are three times Goober Grab's size. Every pickup scores 35 for its seat, and the round confirms those scores at its time limit.
    // An item scores once, however many parts of a goober touch it in the same frame: as many pickups as items taken.
    [Fact]
    public void ARoundOfJumpmanScores35APickupFromTheLobby()
    {
        using (var run = HostRun.Game("jumpman.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => Object.FindObjectsOfType<Collectable>().Length > 0, 90f));
            Assert.Equal(new Vector3(3f, 3f, 3f), Object.FindObjectsOfType<Collectable>()[0].transform.localScale);
            var items = new HashSet<Collectable>();
            Assert.True(run.Until(() =>
            {
                items.UnionWith(Object.FindObjectsOfType<Collectable>());
                return PlayerManager.scoreConfirmations.ContainsKey(0);
            }, 150f));
            var confirmed = run.UntilConfirmed("Jumpman");
            var game = (GameManager_Jumpman)GameManagerBase.instance;
            Assert.True(game.gameTime > game.timeLimit);
            Assert.Contains(log.Of<PlayerJumpEvent>(), e => e.onlineIndex == 0);
            var pickups = log.Of<BubbleBumper_Pickup>().ToList();
            Assert.True(pickups.Count > 0, "nobody picked anything up");
            Assert.Equal(items.Count(c => c == null), pickups.Count);
            for (int i = 0; i < 4; i++)
                Assert.Equal(System.Math.Min(1000, 35 * pickups.Count(p => p.onlineIndex == i)), confirmed[i]);
            run.AssertNoExceptions();
        }
    }
}
