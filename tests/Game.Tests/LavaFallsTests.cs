using System.Linq;
using UnityEngine;
using Xunit;

public class LavaFallsTests
{
    // From the start: the lobby picks Lava Falls alone; seat 0 runs off the floor's edge into the lava and dies, then
    // steers its crosshair over the bots (who stand: the game has no AI) and drops heads on them. Each head that falls on
    // a goober still standing scores 200 for its dropper; the round confirms the scores at its time limit.
    [Fact]
    public void ARoundOfLavaFallsScores200AHeadOnAStandingGooberFromTheLobby()
    {
        using (var run = HostRun.Game("lavafalls.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("LavaFalls") && GameManagerBase.instance.gameStarted, 60f));
            var game = (GameManager_LavaFalls)GameManagerBase.instance;
            NetworkedGooberController seat0 = game.characters[0].GetComponent<NetworkedGooberController>();
            Assert.True(run.Until(() => game.gameOver, 60f));
            Assert.True(game.gameTime > game.timeLimit);
            Assert.True(seat0.dead && seat0.transform.position.y < -7f);
            Assert.Equal(0, game.characterObjects[0].GetComponent<CrosshairsBehaviour>().onlineIndex);
            Assert.Contains(log.Of<Game_DropHeadEvent>(), e => e.onlineIndex == 0);
            int[] hits = Enumerable.Range(0, 4).Select(i => log.Of<BubbleBumper_Pickup>().Count(e => e.onlineIndex == i)).ToArray();
            var confirmed = run.UntilConfirmed("LavaFalls");
            Assert.True(hits[0] > 0, "no head of seat 0 hit a goober");
            for (int i = 0; i < 4; i++) Assert.Equal(Mathf.Min(1000, 200 * hits[i]), confirmed[i]);
            run.AssertNoExceptions();
        }
    }

    private static GameObject BlockUnder(GameManager_LavaFalls game, Vector3 p)
    {
        return game.blocks.OrderBy(b => new Vector2(b.transform.position.x - p.x, b.transform.position.z - p.z).magnitude).First();
    }

    // LavaBlocks_FallEvent drops the block it names, and no other: the goober on it falls into the lava (below y = -7)
    // and dies, and its seat gets a crosshair at the middle of the floor.
    [Fact]
    public void AFallEventDropsItsBlockAndTheGooberOnItDiesInTheLava()
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_LavaFalls>(35, "HB--");
            var goober = game.characters[1].GetComponent<NetworkedGooberController>();
            GameObject block = BlockUnder(game, goober.transform.position);
            LavaBlocks_FallEvent fall = LavaBlocks_FallEvent.Create();
            fall.index = game.blocks.IndexOf(block);
            fall.Send();

            Assert.True(run.Until(() => game.characterObjects[1] != null, 3f));
            Assert.True(goober.dead && goober.transform.position.y < -7f);
            Assert.True(block.transform.position.y < -7f);
            Assert.All(game.blocks.Where(b => b != block), b => Assert.Equal(-0.5f, b.transform.position.y));
            Assert.Equal(Vector3.zero, game.characterObjects[1].transform.position);
            Assert.False(game.characters[0].GetComponent<NetworkedGooberController>().dead);
            Assert.Null(game.characterObjects[0]);
            run.AssertNoExceptions();
        }
    }

    // A downed player's crosshair follows its stick and, on a jump press, drops a head from headHeight under it as that
    // seat's head (Game_DropHeadEvent); a downed bot's crosshair stays at the middle and drops nothing.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ADownedPlayerSteersItsCrosshairAndDropsHeads(bool bot)
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            var game = run.Round<GameManager_LavaFalls>(35, "HB--");
            int seat = bot ? 1 : 0;
            game.characters[seat].GetComponent<NetworkedGooberController>().Die(Vector3.up);
            Assert.True(run.Until(() => game.characterObjects[seat] != null, 1f));
            Transform crosshair = game.characterObjects[seat].transform;

            Rewired.Player pad = Rewired.ReInput.players.GetPlayer(0);
            pad.SetAxis("Left Stick X", 1f);
            Assert.False(run.Until(() => false, 0.5f));
            pad.SetAxis("Left Stick X", 0f);
            pad.SetButton("A", true);
            Assert.False(run.Until(() => false, 0.1f));
            pad.SetButton("A", false);
            if (bot)
            {
                Assert.Equal(Vector3.zero, crosshair.position);
                Assert.Empty(log.Of<Game_DropHeadEvent>());
                Assert.Empty(Object.FindObjectsOfType<Collectable>());
            }
            else
            {
                Assert.True(crosshair.position.x > 3f && Mathf.Abs(crosshair.position.z) < 0.01f, crosshair.position.ToString());
                Assert.All(log.Of<Game_DropHeadEvent>(), e => Assert.Equal(0, e.onlineIndex));
                Collectable head = Object.FindObjectsOfType<Collectable>().OrderBy(c => c.transform.position.y).Last();
                Assert.Equal(log.Of<Game_DropHeadEvent>().Count(), Object.FindObjectsOfType<Collectable>().Length);
                Assert.Equal(0, head.GetComponent<SetHeadColor>().player);
                Assert.InRange(head.transform.position.y, game.headHeight - 1.5f, game.headHeight + 1.5f);
                Assert.Equal(crosshair.position.x, head.transform.position.x, 0.5f);
            }
            run.AssertNoExceptions();
        }
    }

    // A head that falls on a standing goober downs it and scores 200 for the seat that dropped it; on a goober already
    // ragdolling it scores nothing, and the goober dies all the same.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AHeadOnAStandingGooberScores200ForItsDropper(bool standing)
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            var game = run.Round<GameManager_LavaFalls>(35, "HB--");
            var goober = game.characters[0].GetComponent<NetworkedGooberController>();
            if (!standing)
                goober.DoEnterRagdoll();
            BoltNetwork.Instantiate(BoltPrefabs.Networked_Falling_Head_Hazard, new HeadRockToken { onlineIndex = 1, scale = Vector3.one }, goober.transform.position + new Vector3(0f, 4f, 0f), Quaternion.identity);

            Assert.True(run.Until(() => goober.dead, 1.5f));
            Assert.Equal(standing ? new[] { 1 } : new int[0], log.Of<BubbleBumper_Pickup>().Select(e => e.onlineIndex));
            Assert.Equal(new[] { 0, standing ? 200 : 0, 0, 0 }, game.scores);
            run.AssertNoExceptions();
        }
    }
}
