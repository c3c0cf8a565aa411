using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class QualityControlTests
{
    // From the start: the lobby picks Quality Control alone; seat 0 takes what passes on the west belt to its funnel, the
    // bots carry their own heads to theirs. What falls into a funnel is watched there: the funnel's seat scores +100 for
    // a head of its own colour, -50 for another seat's head and -100 for a bomb, which explodes; the round confirms those
    // scores at its time limit.
    [Fact]
    public void ARoundOfQualityControlScoresWhatFallsInEachFunnelFromTheLobby()
    {
        using (var run = HostRun.Game("quality-control.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("QualityControl"), 60f));
            var game = (GameManager_QualityControl)GameManagerBase.instance;
            var fallen = new List<(int funnel, Collider other)>();
            for (int k = 0; k < 4; k++) game.funnels[k].AddComponent<FunnelWatch>().Set(k, fallen);

            var confirmed = run.UntilConfirmed("QualityControl");
            var expected = new List<(int, int)>();
            foreach (var (k, other) in fallen)
            {
                SetHeadColor head = other.GetComponentInChildren<SetHeadColor>();
                if (head != null) expected.Add((k, head.player == k ? 100 : -50));
                else if (game.bombs.Contains(other.transform.root.gameObject)) expected.Add((k, -100));
            }
            var scored = log.Of<PlayerScoreEvent>().Select(e => (e.onlineIndex, e.score)).ToList();
            Assert.Equal(expected, scored);
            Assert.Equal(expected.Count(e => e.Item2 == -100), Object.FindObjectsOfType<Transform>().Count(t => t.name == "Explosion(Clone)"));
            Assert.Contains(expected, e => e.Item2 == 100);

            // Seat 0 picked up, and something it picked up fell into its funnel.
            var taken = log.Of<PlayerPickupEvent>().Where(e => e.onlineIndex == 0).Select(e => HoldableObject.GetObjectByID(e.objectIndex).gameObject).ToList();
            Assert.NotEmpty(taken);
            Assert.Contains(fallen, f => f.funnel == 0 && taken.Contains(f.other.gameObject));

            // The scores up to the round's confirmation, each added with AddScore's floor of 0.
            var totals = new int[4];
            foreach (Bolt.Event e in log.events.TakeWhile(e => !(e is Game_ScoreConfirmationEvent)))
                if (e is PlayerScoreEvent s) totals[s.onlineIndex] = Mathf.Clamp(totals[s.onlineIndex] + s.score, 0, 1000);
            Assert.Equal(totals, confirmed);
            run.AssertNoExceptions();
        }
    }

    // Quality Control with the given seats on, the first `humans` of them humans (who stand still here) and the others
    // bots, its round started.
    private static GameManager_QualityControl Start(HostRun run, int humans, params bool[] enabled)
    {
        Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
        INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
        state.gameMode = GamesManager.GAMEMODE_ADVENTURE;
        state.bots = 2;
        state.totalPlayers = humans;
        for (int i = 0; i < 4; i++)
        {
            PlayerManager.instance.players[i].isAI = i >= humans;
            PlayerManager.instance.players[i].isEnabled = enabled[i];
        }
        state.nextGame = 10;
        GamesManager.instance.LoadNextGame();
        Assert.True(run.Until(() => HostRun.InScene("QualityControl"), 10f));
        var game = (GameManager_QualityControl)GameManagerBase.instance;
        Assert.True(run.Until(() => game.gameStarted, 10f));
        return game;
    }

    // Funnel 2 (seat 1's) or 4 (seat 3's, whose seat is off): a head of the funnel's seat scores +100 and makes the
    // funnel glow, another seat's head -50, and either head leaves play; a bomb scores -100 and explodes 2 units in
    // front of it and 1.3 up. Every peer shows the score over the seat's label. A funnel whose seat is off scores
    // nothing.
    [Theory]
    [InlineData(1, 1, 100)]
    [InlineData(2, 1, -50)]
    [InlineData(-1, 1, -100)]
    [InlineData(1, 3, 0)]
    public void AFunnelScoresWhatFallsInForItsSeat(int headOf, int funnel, int score)
    {
        using (var run = new HostRun(""))
        {
            GameManager_QualityControl game = Start(run, 2, true, true, true, false);
            EventLog log = EventLog.Start();
            GameObject item = null;
            Assert.True(run.Until(() => (item = headOf < 0 ? game.bombs.FirstOrDefault()
                : game.heads.FirstOrDefault(h => h.GetComponent<SetHeadColor>().player == headOf && h.GetComponent<HoldableObject>().holder == null)) != null, 5f));
            game.scores[funnel] = 500;
            item.transform.position = game.funnels[funnel].transform.position + new Vector3(0f, 1.5f, 0f);
            Vector3 dropped = item.transform.position;
            Assert.Equal(score != 0, run.Until(() => log.Of<PlayerScoreEvent>().Any(e => e.onlineIndex == funnel), 0.5f));

            Assert.Equal(500 + score, game.scores[funnel]);
            if (score != 0)
            {
                Assert.Equal((funnel, score), log.Of<PlayerScoreEvent>().Select(e => (e.onlineIndex, e.score)).Single(e => e.onlineIndex == funnel));
                Color seat = PlayerManager.instance.players[funnel].playerColor;
                Assert.Contains(game.scoresText.popups, p => p.text == (score > 0 ? "+100" : score.ToString()) && p.color == seat);
            }
            Assert.Equal(score == 100, game.funnels[funnel].GetComponent<MeshRenderer>().material.GetFloat("_GlowStrength") > 0f);
            Assert.Equal(headOf >= 0 && score != 0, item.transform.position.y < -39f);
            Vector3 blast = dropped + new Vector3(0f, 1.3f, 2f);
            Assert.Equal(score == -100, Object.FindObjectsOfType<Transform>().Any(t => t.name == "Explosion(Clone)" && Vector3.Distance(t.position, blast) < 0.1f));
            run.AssertNoExceptions();
        }
    }

    // Each head goes to a seat that is on with the fewest heads so far, seat 0 off or seat 3 off alike.
    [Theory]
    [InlineData(0)]
    [InlineData(3)]
    public void HeadsAreDealtEvenlyToTheSeatsThatAreOn(int off)
    {
        using (var run = new HostRun(""))
        {
            GameManager_QualityControl game = Start(run, off == 0 ? 0 : 1, off != 0, true, true, off != 3);
            Assert.True(run.Until(() => game.heads.Count >= 10, 10f));
            Assert.Equal(0, game.spawnCounts[off]);
            Assert.DoesNotContain(game.heads, h => h.GetComponent<SetHeadColor>().player == off);
            var on = game.spawnCounts.Where((c, i) => i != off).ToList();
            Assert.True(on.Max() - on.Min() <= 1);
            Assert.Equal(game.heads.Count, on.Sum());
            run.AssertNoExceptions();
        }
    }

    // A conveyor carries what is tagged Holdable along its local left, 1.5 units a second here; what falls off its end
    // lands on DisableHoldable and loses the tag, and the conveyor no longer carries it.
    [Fact]
    public void TheConveyorCarriesHoldablesUntilTheyFallOffItsEnd()
    {
        using (var run = new HostRun(""))
        {
            GameManager_QualityControl game = Start(run, 1, true, false, false, false);
            GameObject head = null;
            Assert.True(run.Until(() => (head = game.heads.FirstOrDefault(h => h.transform.position.y < 1.2f)) != null, 5f));
            float x = head.transform.position.x;
            run.Until(() => false, 1f);
            Assert.Equal(1.5f, Mathf.Abs(head.transform.position.x - x), 1);
            Assert.True(run.Until(() => head.CompareTag("Untagged"), 8f));
            Assert.True(Mathf.Abs(head.transform.position.x) > 9f);

            // Back on the belt where the heads come on, none coming any more.
            game.spawnTimer = 100f;
            run.Until(() => false, 1f);
            head.transform.position = game.spawnLocations[x < 0f ? 0 : 1].position;
            head.GetComponent<Rigidbody>().velocity = Vector3.zero;
            run.Until(() => false, 1f);
            Assert.Equal(game.spawnLocations[x < 0f ? 0 : 1].position.x, head.transform.position.x, 2);
            run.AssertNoExceptions();
        }
    }

    // Watches a funnel: what enters its trigger.
    private sealed class FunnelWatch : MonoBehaviour
    {
        private int funnel;
        private List<(int, Collider)> fallen;

        public void Set(int k, List<(int, Collider)> list)
        {
            funnel = k;
            fallen = list;
        }

        private void OnTriggerEnter(Collider other)
        {
            fallen.Add((funnel, other));
        }
    }
}
