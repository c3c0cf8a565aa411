using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class FishyTreasureTests
{
    // From the start: the lobby picks Fishy Treasure alone; seat 0 strokes down to the chest under its spawn and carries
    // it along the seabed over its goal, the bots wander onto chests and carry them to theirs, and the zappy fish stun
    // those they meet. A chest that goes without its carrier being stunned went at a goal, and scores 200 for that goal's
    // seat: each seat confirms 200 for each chest its goal took in; the round ends when no chest is left (or at its
    // time limit).
    [Fact]
    public void ARoundOfFishyTreasureScores200AChestAtEachSeatsGoalFromTheLobby()
    {
        using (var run = HostRun.Game("fishy-treasure.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("FishyTreasure") && GameManagerBase.instance.gameStarted, 60f));
            var game = (GameManager_FishyTreasure)GameManagerBase.instance;
            var owner = new int[6];
            var last = new Vector3[6];
            var gone = new bool[6];
            var expected = new int[4];
            var seat0 = -1;
            int stuns = 0;
            Assert.True(run.Until(() =>
            {
                var stunned = log.Of<Game_UnderwaterStun>().Skip(stuns).Select(e => e.onlineIndex).ToList();
                stuns += stunned.Count;
                for (int i = 0; i < 6; i++)
                {
                    UnderwaterTreasureBehaviour chest = game.treasures[i];
                    if (chest != null)
                    {
                        owner[i] = chest.state.hasOwner ? chest.state.owner : -1;
                        last[i] = chest.transform.position;
                        if (owner[i] == 0) seat0 = i;
                    }
                    else if (!gone[i])
                    {
                        gone[i] = true;
                        if (stunned.Contains(owner[i])) continue;
                        int goal = Enumerable.Range(0, 4).OrderBy(j => Vector3.Distance(last[i], game.goals[j].transform.position)).First();
                        Assert.InRange(Vector3.Distance(last[i], game.goals[goal].transform.position), 0f, game.distanceThreshold + 0.5f);
                        expected[goal] += 200;
                        if (i == seat0) Assert.Equal(0, goal);
                    }
                }
                return game.gameOver;
            }, 60f));
            var confirmed = run.UntilConfirmed("FishyTreasure");

            Assert.True(seat0 >= 0 && gone[seat0], "seat 0 carried no chest away");
            Assert.True(game.gameTime > game.timeLimit || !game.TreasureLeft());
            Assert.Equal(expected, confirmed);
            Assert.True(confirmed[0] >= 200);
            run.AssertNoExceptions();
        }
    }

    // A swimmer that touches a free chest takes it; one that already carries a chest can't take a second; and a chest
    // another seat carries stays with it when the server hears the request (it checks the owner again).
    [Theory]
    [InlineData(false, false, 1)]
    [InlineData(true, false, -1)]
    [InlineData(false, true, 0)]
    public void ASwimmerTakesAFreeChestOnlyIfItCarriesNone(bool carrying, bool othersChest, int owner)
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_FishyTreasure>(30, "HH--");
            UnderwaterTreasureBehaviour first = game.treasures[0], chest = game.treasures[1];
            if (carrying) Take(run, game.controllers[1], first);
            if (othersChest) Take(run, game.controllers[0], chest);
            Place(game.controllers[1], Under(chest.transform.position));
            run.Until(() => false, 0.2f);
            Assert.Equal(owner >= 0, chest.state.hasOwner);
            if (owner >= 0) Assert.Equal(owner, chest.state.owner);
            if (carrying) Assert.True(first.state.hasOwner && first.state.owner == 1);
            run.AssertNoExceptions();
        }
    }

    // Seat 1 carries a chest to seat 0's goal: seat 0 scores 200, whoever carried it, and the chest is gone; after the
    // time limit a chest at a goal scores nothing and stays.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AChestAtAGoalScores200ForTheGoalsSeatBeforeTheTimeLimit(bool late)
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_FishyTreasure>(30, "HH--");
            UnderwaterTreasureBehaviour chest = game.treasures[2];
            Take(run, game.controllers[1], chest);
            if (late) game.gameTime = game.timeLimit + 0.01f;
            Place(game.controllers[1], game.goals[0].transform.position);
            run.Until(() => false, 0.2f);
            Assert.Equal(late ? 0 : 200, game.scores[0]);
            Assert.Equal(0, game.scores[1]);
            Assert.Equal(late, chest != null);
            run.AssertNoExceptions();
        }
    }

    // A zappy fish that meets a swimmer stuns it for a second (an explosion where it is) and destroys the chest it
    // carries; the other chests stay. A stunned swimmer that meets
    // it again is not stunned again.
    [Fact]
    public void AZappyFishStunsASwimmerAndDestroysItsChest()
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            var game = run.Round<GameManager_FishyTreasure>(30, "HH--");
            NetworkedGooberSwimmingController carrier = game.controllers[1];
            UnderwaterTreasureBehaviour chest = game.treasures[0];
            Take(run, carrier, chest);
            GameObject fish = Object.FindObjectsOfType<ProcessCollision>().First(p => p.id == "ZappyFish").gameObject;
            Place(carrier, fish.transform.position - new Vector3(0f, 1f, 0f));
            Assert.True(run.Until(() => log.Of<Game_UnderwaterStun>().Any(), 1f));
            Assert.Equal(new[] { 1 }, log.Of<Game_UnderwaterStun>().Select(e => e.onlineIndex));
            Assert.True(chest == null);
            Assert.Equal(5, game.treasures.Count(t => t != null));
            Assert.InRange(carrier.stunTime, 0.8f, 1f);
            Assert.NotEmpty(Object.FindObjectsOfType<ScreenShaker>());

            Place(carrier, fish.transform.position + new Vector3(0f, 4f, 0f));
            run.Until(() => false, 0.1f);
            Place(carrier, fish.transform.position - new Vector3(0f, 1f, 0f));
            run.Until(() => false, 0.2f);
            Assert.Single(log.Of<Game_UnderwaterStun>());
            run.AssertNoExceptions();
        }
    }

    // The round ends before its time limit when no chest is left, or when every swimmer is dead.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheRoundEndsWhenNoChestIsLeftOrEverySwimmerIsDead(bool chestsGone)
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_FishyTreasure>(30, "HH--");
            if (chestsGone)
                foreach (UnderwaterTreasureBehaviour chest in game.treasures) BoltNetwork.Destroy(chest.gameObject);
            else
                foreach (NetworkedGooberSwimmingController swimmer in game.controllers.Take(2)) swimmer.dead = true;
            Assert.True(run.Until(() => game.gameOver, 2f));
            Assert.True(game.gameTime < game.timeLimit);
            run.AssertNoExceptions();
        }
    }

    // Where a swimmer touches the chest at p.
    private static Vector3 Under(Vector3 p)
    {
        return p + new Vector3(0f, -0.3f, 0f);
    }

    private static void Take(HostRun run, NetworkedGooberSwimmingController swimmer, UnderwaterTreasureBehaviour chest)
    {
        Place(swimmer, Under(chest.transform.position));
        Assert.True(run.Until(() => chest.state.hasOwner, 0.5f));
    }

    private static void Place(NetworkedGooberSwimmingController swimmer, Vector3 p)
    {
        swimmer.transform.position = p;
        swimmer.rb.velocity = Vector3.zero;
    }
}
