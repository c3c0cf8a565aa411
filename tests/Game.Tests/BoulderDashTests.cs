using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BoulderDashTests
{
    // From the start: the lobby picks Boulder Dash alone; seat 0 dodges and jumps, then runs off the floor's near end (if
    // a rock has not flattened it first) and, down, steers its head rock to and fro; the bots flee the rocks and, down,
    // steer theirs at the living. Each seat confirms the time score of when it went down (1000 if it never did), plus 200
    // for each living goober its head rock flattened.
    [Fact]
    public void ARoundOfBoulderDashScoresTimeAliveAndHeadRockHitsFromTheLobby()
    {
        using (var run = HostRun.Game("boulderdash.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("BoulderDash"), 60f));
            var game = (GameManager_BoulderDash)GameManagerBase.instance;
            var alive = new float[4];
            var down = new float[4];
            // The hits in a seat's confirmed score: at least those that arrived in the frames before the confirmation's,
            // at most those that arrived before it (the server scores a hit as its event arrives).
            var hitsBefore = new int[4];
            Assert.True(run.Until(() =>
            {
                for (int i = 0; i < 4; i++)
                {
                    NetworkedGooberController c = game.controllers[i];
                    if (c != null && !c.dead) alive[i] = game.gameTime;
                    else if (c != null && down[i] <= alive[i]) down[i] = game.gameTime;
                }
                if (PlayerManager.scoreConfirmations.ContainsKey(0))
                    return true;
                for (int i = 0; i < 4; i++)
                    hitsBefore[i] = log.Of<BubbleBumper_Pickup>().Count(e => e.onlineIndex == i);
                return false;
            }, 150f));
            List<int> confirmed = PlayerManager.scoreConfirmations[0];

            Assert.Contains(log.Of<PlayerJumpEvent>(), e => e.onlineIndex == 0);
            Assert.True(game.controllers[0].dead);
            Assert.Contains(log.Of<NInputState>(), e => e.onlineIndex == 0 && e.movement.x != 0f);
            Assert.True(game.controllers.All(c => c.dead) || game.gameTime > game.timeLimit);
            List<Bolt.Event> sent = log.events.TakeWhile(e => !(e is Game_ScoreConfirmationEvent)).ToList();
            for (int i = 0; i < 4; i++)
            {
                int hits = sent.OfType<BubbleBumper_Pickup>().Count(e => e.onlineIndex == i);
                if (down[i] <= alive[i])
                {
                    Assert.Equal(0, hits);
                    Assert.Equal(1000, confirmed[i]);
                    continue;
                }
                Assert.Contains(log.Of<PlayerDieEvent>(), e => e.onlineIndex == i);
                Assert.InRange(confirmed[i], System.Math.Min(1000, HostRun.TimeScore(game, alive[i]) + 200 * hitsBefore[i]), System.Math.Min(1000, HostRun.TimeScore(game, down[i]) + 200 * hits));
            }
            run.AssertNoExceptions();
        }
    }

    // Two seats, players who do nothing, stand clear of the rocks' lanes. The server rolls a rock from the spawn point,
    // up to spawnRange off it, every spawnTimer, its size s/2 + s/2 x gameTime/timeLimit for an s within rockSizeRange;
    // a rock that falls below -20 is destroyed. A rock that hits a living goober downs it (250 back, 100-150 down) with an
    // explosion, and the seat keeps its score. A goober below -15 is downed by its owner. With everyone down the round
    // ends early; else at the time limit, where a seat alive confirms 1000.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RocksRollFromTheSpawnAndDownWhoeverTheyHit(bool atTimeLimit)
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            var game = AvalancheTests.StartRound<GameManager_BoulderDash>(run, 23, "BoulderDash", false, false);
            NetworkedGooberController stays = game.controllers[0], hit = game.controllers[1];
            stays.transform.position = new Vector3(-9.5f, 0f, -8f);
            hit.transform.position = new Vector3(9.5f, 0f, -8f);
            var seen = new List<(GameObject rock, float time)>();
            Assert.True(run.Until(() =>
            {
                foreach (GameObject rock in game.rocks)
                {
                    if (rock == null || seen.Any(s => s.rock == rock)) continue;
                    seen.Add((rock, game.gameTime));
                    Vector3 offset = rock.transform.position - game.spawnPoint.position;
                    Assert.True(Mathf.Abs(offset.x) <= game.spawnRange.x && Mathf.Abs(offset.z) <= game.spawnRange.z && Mathf.Abs(offset.y) < 0.1f, offset.ToString());
                    Vector3 scale = rock.transform.localScale / (1f + game.gameTime / game.timeLimit);
                    Assert.Equal(scale.x, scale.z);
                    Assert.InRange(scale.x, game.rockSizeRange.x / 2f - 0.01f, game.rockSizeRange.y / 2f + 0.01f);
                }
                return seen.Count == 3;
            }, 4f));
            Assert.All(new[] { 1, 2 }, i => Assert.InRange(seen[i].time - seen[i - 1].time, game.spawnTimer - 0.01f, game.spawnTimer + 0.06f));
            Assert.True(run.Until(() => seen[0].rock == null, 8f));

            game._spawnTimer = game.spawnTimer = 1000f;
            BoltNetwork.Instantiate(BoltPrefabs.Networked_Rock, new ObjectScaleToken { scale = Vector3.one }, hit.transform.position + new Vector3(0f, 4f, 0f), Quaternion.identity);
            int frozen = 0;
            Assert.True(run.Until(() =>
            {
                if (!hit.dead) frozen = game.scores[1];
                return hit.dead;
            }, 2f));
            PlayerDieEvent flattened = log.Of<PlayerDieEvent>().Single();
            Assert.Equal(1, flattened.onlineIndex);
            Assert.Equal(-250f, flattened.ragdollForce.z);
            Assert.InRange(flattened.ragdollForce.y, -150f, -100f);
            Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Explosion(Clone)");
            Assert.False(run.Until(() => game.scores[1] != frozen, 0.5f));

            if (atTimeLimit)
                game.gameTime = game.timeLimit - 0.1f;
            else
                stays.transform.position = new Vector3(30f, -16f, 0f);
            int last = 0;
            Assert.True(run.Until(() =>
            {
                if (!stays.dead) last = game.scores[0];
                return PlayerManager.scoreConfirmations.ContainsKey(0);
            }, 2f));
            Assert.Equal(!atTimeLimit, stays.dead);
            Assert.Equal(new List<int> { atTimeLimit ? 1000 : last, frozen, 0, 0 }, PlayerManager.scoreConfirmations[0]);
            Assert.Equal(atTimeLimit, game.gameTime > game.timeLimit);
            run.AssertNoExceptions();
        }
    }

    // A seat that goes down gets a head rock from the spawn, its own colour. A player steers it by the stick (NInputState
    // to the server, an impulse of 10 x the stick to the side each step), a bot by 0.3 towards a living goober; one that
    // falls below -20 is replaced. A head rock that flattens a living goober scores 200 for its seat.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ADownedSeatSteersAHeadRockAndScores200ForAGooberItFlattens(bool bot)
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            var game = AvalancheTests.StartRound<GameManager_BoulderDash>(run, 23, "BoulderDash", false, bot);
            game._spawnTimer = game.spawnTimer = 1000f;
            game.rocks.ForEach(BoltNetwork.Destroy);
            int seat = bot ? 1 : 0, other = 1 - seat;
            NetworkedGooberController living = game.controllers[other];
            living.transform.position = new Vector3(9.5f, 0f, -8f);
            game.controllers[seat].Die();
            Assert.True(run.Until(() => game.headRocks[seat] != null, 0.5f));
            int frozen = game.scores[seat];
            GameObject head = game.headRocks[seat];
            Rigidbody body = head.GetComponent<Rigidbody>();
            Assert.Equal(seat, head.GetComponent<SetHeadColor>().player);
            Assert.True((head.transform.position - game.spawnPoint.position).magnitude < game.spawnRange.magnitude + 0.1f);

            Rewired.Player pad = Rewired.ReInput.players.GetPlayer(0);
            if (!bot)
                pad.SetAxis("Left Stick X", -1f);
            run.Until(() => false, 0.3f);
            pad.SetAxis("Left Stick X", 0f);
            List<NInputState> steers = log.Of<NInputState>().ToList();
            Assert.NotEmpty(steers);
            Assert.All(steers, e => Assert.Equal(seat, e.onlineIndex));
            float x = bot ? 0.3f * (1f - game.GetAICurve(seat)) : -1f;
            Assert.All(steers, e => Assert.Equal(x, e.movement.x));
            // Each impulse is in the body's velocity from the physics step after it arrives.
            Assert.InRange(body.velocity.x / (x * game.headControlVelocityScale / body.mass), steers.Count - 1.01f, steers.Count + 0.01f);

            head.transform.position = new Vector3(0f, -25f, 0f);
            Assert.True(run.Until(() => game.headRocks[seat] != null && game.headRocks[seat] != head, 1f));
            head = game.headRocks[seat];
            head.transform.position = living.transform.position + new Vector3(0f, 4f, 0f);
            head.GetComponent<Rigidbody>().velocity = Vector3.zero;
            Assert.True(run.Until(() => living.dead, 2f));
            Assert.Equal(new[] { seat }, log.Of<BubbleBumper_Pickup>().Select(e => e.onlineIndex));
            Assert.True(run.Until(() => PlayerManager.scoreConfirmations.ContainsKey(0), 2f));
            Assert.Equal(frozen + 200, PlayerManager.scoreConfirmations[0][seat]);
            run.AssertNoExceptions();
        }
    }
}
