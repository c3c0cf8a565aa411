using System.Linq;
using UnityEngine;
using Xunit;

public class ChickenChaseTests
{
    // From the start: the lobby picks Chicken Chase alone; seat 0 picks up the chicken in the nook by its pen, jumps the
    // fence and drops it in its pen, while the bots carry chickens to theirs once their 10 s wait is over (and may take
    // one out of a pen again). Each seat confirms 200 for each chicken its pen held when the round ended (at most 1000);
    // the round ends at 9 penned chickens or at the time limit.
    [Fact]
    public void ARoundOfChickenChaseScoresTheChickensInEachPenFromTheLobby()
    {
        using (var run = HostRun.Game("chickenchase.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("ChickenChase"), 60f));
            var game = (GameManager_ChickenChase)GameManagerBase.instance;
            var penned = new int[4];
            int seat0Penned = 0;
            Assert.True(run.Until(() =>
            {
                if (!game.gameOver && game.gameTime <= game.timeLimit)
                    for (int i = 0; i < 4; i++) penned[i] = game.goals[i].objectCount;
                seat0Penned = System.Math.Max(seat0Penned, penned[0]);
                return PlayerManager.scoreConfirmations.ContainsKey(0);
            }, 150f));
            var confirmed = PlayerManager.scoreConfirmations[0];

            Assert.Contains(log.Of<PlayerPickupEvent>(), e => e.onlineIndex == 0);
            Assert.Contains(log.Of<PlayerDropEvent>(), e => e.onlineIndex == 0);
            Assert.True(seat0Penned > 0, "seat 0 penned no chicken");
            Assert.Equal(penned.Sum() >= 9, game.gameTime <= game.timeLimit);
            for (int i = 0; i < 4; i++)
                Assert.Equal(System.Math.Min(1000, 200 * penned[i]), confirmed[i]);
            run.AssertNoExceptions();
        }
    }

    // Boots to the lobby and starts Chicken Chase with seat 0 a player who does nothing and seat 1 a bot or another such
    // player, and returns its manager once the round's clock runs.
    private static GameManager_ChickenChase StartChickenChase(HostRun run, bool bot)
    {
        var game = run.Round<GameManager_ChickenChase>(28, bot ? "HB--" : "HH--");
        Assert.True(run.Until(() => game.gameTime > 0f, 10f));
        return game;
    }

    // Puts chicken c of the scene in seat's pen, at spot k of a row across it.
    private static void Pen(GameManager_ChickenChase game, int c, int seat, int k)
    {
        game.chickens[c].position = game.goals[seat].transform.position + new Vector3(-2f + k, 0.35f, 0f);
    }

    // A pen counts anew each physics step the chickens in it, not the goobers: each is worth 200 to the pen's seat, and
    // one that leaves no longer counts. With 9 chickens penned in all the round ends before its time limit; otherwise it
    // ends at the limit. A seat's score is at most 1000.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EachPennedChickenScores200UntilNineArePennedOrTheTimeIsUp(bool nine)
    {
        using (var run = new HostRun(""))
        {
            GameManager_ChickenChase game = StartChickenChase(run, false);
            for (int k = 0; k < 5; k++) Pen(game, k, 0, k);
            for (int k = 0; k < 3; k++) Pen(game, 5 + k, 1, k);
            game.characters[1].transform.position = game.goals[1].transform.position + new Vector3(0f, 0.05f, 2f);
            Assert.False(run.Until(() => false, 0.2f));
            Assert.Equal(new[] { 5, 3, 0, 0 }, game.goals.Select(g => g.objectCount));
            Assert.Equal(new[] { 1000, 600, 0, 0 }, game.scores);

            game.chickens[5].position = Vector3.zero;
            Assert.False(run.Until(() => false, 0.1f));
            Assert.Equal(2, game.goals[1].objectCount);
            Assert.DoesNotContain(game.chickens[5].gameObject, game.goals[1].objects);
            if (nine)
                for (int k = 0; k < 2; k++) Pen(game, 8 + k, 1, 3 + k);
            else
                game.gameTime = game.timeLimit - 0.2f;
            Assert.True(run.Until(() => PlayerManager.scoreConfirmations.ContainsKey(0), 2f));
            Assert.Equal(new[] { 1000, nine ? 800 : 400, 0, 0 }, PlayerManager.scoreConfirmations[0]);
            Assert.Equal(nine, game.gameTime < game.timeLimit);
            run.AssertNoExceptions();
        }
    }

    // A goober takes a chicken in reach with its pickup and carries it: held, the chicken is out of every pen's count;
    // dropped in the goober's pen, it scores. Seat 0 presses B for both; a bot waits out dontPickUpTimer, then fetches a
    // chicken it is not fleeing from, carries it to its own pen and drops it once it is back on the ground there. A bot
    // knocked down on the way there lets go of its chicken; once up again it fetches a chicken anew.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AGooberCarriesAChickenToItsPen(bool bot)
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            GameManager_ChickenChase game = StartChickenChase(run, bot);
            int seat = bot ? 1 : 0;
            if (bot)
            {
                // GetChicken draws from a shuffle seeded by the clock: all chickens but one keep their flight timers
                // running, none runs off, and the calm one stands between the bot's spawn and its pen.
                foreach (Transform chicken in game.chickens)
                {
                    chicken.GetComponent<AvoidController>().enabled = false;
                    chicken.GetComponent<AvoidController>().timer = chicken == game.chickens[0] ? 0f : 100f;
                }
                game.chickens[0].position = new Vector3(-8f, 0.35f, 0f);
                AI.instance.targets[1] = null;
                Assert.False(run.Until(() => log.Of<PlayerPickupEvent>().Any(), 2f));
                game.dontPickUpTimer = 0f;
                // Knocked down on its way to the pen, the bot lets go of its chicken, which then runs from it, and another
                // stands calm in the middle.
                NetworkedGooberController carrier = game.characters[1].GetComponent<NetworkedGooberController>();
                Assert.True(run.Until(() => carrier.holdingObjectIndex != -1 && carrier.transform.position.z > 3f, 10f));
                Transform dropped = carrier.holdingObject.transform;
                carrier.EnterRagdoll(Vector3.up * 5f, false);
                Assert.True(run.Until(() => carrier.holdingObjectIndex == -1, 0.5f));
                Transform calm = game.chickens.Where(c => c != dropped).OrderBy(c => c.position.z).First();
                dropped.GetComponent<AvoidController>().timer = 100f;
                calm.GetComponent<AvoidController>().timer = 0f;
                calm.position = new Vector3(-6f, 0.35f, 0f);
                Assert.True(run.Until(() => carrier.holdingObject == calm.gameObject, 20f), "the bot did not fetch a chicken again");
                Assert.True(run.Until(() => game.goals[1].objectCount > 0, 20f));
            }
            else
            {
                NetworkedGooberController goober = game.characters[0].GetComponent<NetworkedGooberController>();
                Transform chicken = game.chickens[11];
                goober.transform.position = chicken.position + new Vector3(1f, -0.3f, 0.1f);
                goober.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
                Rewired.Player pad = Rewired.ReInput.players.GetPlayer(0);
                Assert.False(run.Until(() => false, 0.1f));
                pad.SetButton("B", true);
                Assert.True(run.Until(() => chicken.GetComponent<HoldableObject>().holder == goober.gameObject, 0.3f));
                pad.SetButton("B", false);

                goober.transform.position = game.goals[0].transform.position + new Vector3(0f, 0.05f, 0f);
                Assert.False(run.Until(() => false, 0.2f));
                Assert.Equal(0, game.goals[0].objectCount);
                Assert.InRange(Vector3.Distance(chicken.position, goober.rightHandAttach.position), 0f, 1f);
                pad.SetButton("B", true);
                Assert.True(run.Until(() => game.goals[0].objectCount == 1, 1f));
                pad.SetButton("B", false);
                Assert.Null(chicken.GetComponent<HoldableObject>().holder);
            }
            Assert.All(log.Of<PlayerPickupEvent>(), e => Assert.Equal(seat, e.onlineIndex));
            Assert.Contains(log.Of<PlayerDropEvent>(), e => e.onlineIndex == seat);
            Assert.Equal(200, game.scores[seat]);
            run.AssertNoExceptions();
        }
    }
}
