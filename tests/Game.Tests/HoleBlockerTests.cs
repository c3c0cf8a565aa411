using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Host;
using Xunit;

public class HoleBlockerTests
{
    // From the start: the lobby picks Hole Blocker alone; seat 0 rolls into a hole and later dashes, the bots push their
    // balls at the lit holes. Each time a ball drops into a hole its seat scores 200, up to 1000, and the round confirms
    // those scores at its time limit.
    [Fact]
    public void ARoundOfHoleBlockerScores200AHoleFromTheLobby()
    {
        using (var run = HostRun.Game("holeblocker.txt"))
        {
            Assert.True(run.Until(() => GameManagerBase.instance is GameManager_HoleBlocker g && g.controllers.All(c => c != null), 60f));
            var game = (GameManager_HoleBlocker)GameManagerBase.instance;
            var holes = game.holes.Select(h => h.transform.root.GetComponentInChildren<ProcessTrigger>().gameObject.AddComponent<BallsIn>()).ToList();
            int dashes = 0;
            float dashTimer = game.dashTimer[0];
            Assert.True(run.Until(() =>
            {
                if (game.dashTimer[0] > dashTimer) dashes++;
                dashTimer = game.dashTimer[0];
                return PlayerManager.scoreConfirmations.ContainsKey(0);
            }, 150f), "Hole Blocker confirmed no scores");

            List<int> confirmed = PlayerManager.scoreConfirmations[0];
            Assert.True(game.gameTime > game.timeLimit);
            Assert.Equal(1, dashes);
            var goals = Enumerable.Range(0, 4).Select(i => holes.Sum(h => h.seats.Count(s => s == i))).ToList();
            Assert.True(goals[0] > 0, "seat 0 rolled into no hole");
            Assert.True(goals.Skip(1).Sum() > 0, "no bot rolled into a hole");
            for (int i = 0; i < 4; i++)
                Assert.Equal(Math.Min(1000, 200 * goals[i]), confirmed[i]);
            run.AssertNoExceptions();
        }
    }

    // The first hole lights 1 s into the round and another every 3 s, each one not lit yet: its glow goes up, and it is
    // kept out of the draw.
    [Fact]
    public void AHoleLightsEvery3Seconds()
    {
        using (var run = new HostRun(""))
        {
            var game = LegacyGame.Start<GameManager_HoleBlocker>(run, 5, LegacyGame.Human, LegacyGame.Empty, LegacyGame.Empty, LegacyGame.Empty);
            float start = GameHost.Now;
            for (int lit = 1; lit <= 3; lit++)
            {
                Assert.True(run.Until(() => game.holesActive.Count(a => a) == lit, 4f));
                Assert.InRange(GameHost.Now - start, 1f + 3f * (lit - 1) - 0.1f, 1f + 3f * (lit - 1) + 0.1f);
            }
            for (int i = 0; i < game.holes.Count; i++)
            {
                Assert.Equal(game.holesActive[i] ? 1f : 0f, game.holes[i].GetComponent<Renderer>().material.GetColor("_Glow").a);
                Assert.Equal(game.holesActive[i] ? 1f : 0f, game.holes[i].transform.root.GetComponent<Renderer>().material.GetColor("_Glow").a);
                Assert.True(game.holesActive[i] ? game.holesTimers[i] > 990f : game.holesTimers[i] <= 0f);
            }
            run.AssertNoExceptions();
        }
    }

    // A ball dropped into a lit hole scores 200 for its seat, whether a human or a bot plays it, with a score held at
    // 1000; it is launched 25 up, and the hole goes dark and out of the draw for 1 s.
    [Theory]
    [InlineData(LegacyGame.Human, 0, 200)]
    [InlineData(LegacyGame.Bot, 900, 1000)]
    public void ABallInAHoleScores200UpTo1000(int seat, int before, int after)
    {
        using (var run = new HostRun(""))
        {
            var game = LegacyGame.Start<GameManager_HoleBlocker>(run, 5, LegacyGame.Human, seat, LegacyGame.Empty, LegacyGame.Empty);
            Assert.True(run.Until(() => game.holesActive.Contains(true), 2f));
            int hole = game.holesActive.IndexOf(true);
            game.scores[1] = before;
            Rigidbody ball = game.controllers[1];
            ball.transform.position = game.holes[hole].transform.position + new Vector3(0f, 1f, 0f);
            ball.velocity = Vector3.zero;

            Assert.True(run.Until(() => game.scores[1] != before, 1f));
            Assert.Equal(after, game.scores[1]);
            Assert.Equal(0, game.scores[0]);
            Assert.False(game.holesActive[hole]);
            Assert.Equal(0f, game.holes[hole].GetComponent<Renderer>().material.GetColor("_Glow").a);
            Assert.InRange(game.holesTimers[hole], 0.8f, 1f);
            Assert.True(run.Until(() => ball.velocity.y > 20f, 0.2f));
            run.AssertNoExceptions();
        }
    }

    // Two balls that run into each other explode where they meet, with a screen shake of 1.
    [Fact]
    public void TwoBallsMeetingExplode()
    {
        using (var run = new HostRun(""))
        {
            var game = LegacyGame.Start<GameManager_HoleBlocker>(run, 5, LegacyGame.Human, LegacyGame.Human, LegacyGame.Empty, LegacyGame.Empty);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<ScreenShaker>());
            game.controllers[1].transform.position = game.controllers[0].transform.position + new Vector3(0f, 0f, 1.5f);
            game.controllers[1].velocity = new Vector3(0f, 0f, -10f);
            Assert.True(run.Until(() => UnityEngine.Object.FindObjectsOfType<ScreenShaker>().Length > 0, 1f));
            ScreenShaker explosion = UnityEngine.Object.FindObjectsOfType<ScreenShaker>()[0];
            Assert.Equal(1f, explosion.intensity);
            Assert.InRange(explosion.transform.position.z, game.controllers[0].transform.position.z, game.controllers[1].transform.position.z);
            run.AssertNoExceptions();
        }
    }

    // Which seats' balls drop into a hole, told by the goober each body belongs to.
    private sealed class BallsIn : MonoBehaviour
    {
        public readonly List<int> seats = new List<int>();

        private void OnTriggerEnter(Collider other)
        {
            seats.Add(PlayerManager.instance.players.FindIndex(p => p.player == other.transform.root.gameObject));
        }
    }
}
