using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TargetThwackTests
{
    // From the start: the lobby picks Target Thwack alone; seat 0 runs into the targets of the front row one after the
    // other, each bot runs at the target it follows. A goober that runs into a target paints it its colour, and each seat
    // scores (int)min(1000 / targets × 3, 1000) a target of its colour, up to 1000; the round confirms that at its time
    // limit.
    [Fact]
    public void ARoundOfTargetThwackScoresTheTargetsOfEachColourFromTheLobby()
    {
        using (var run = HostRun.Game("targetthwack.txt"))
        {
            Assert.True(run.Until(() => GameManagerBase.instance is GameManager_TargetThwack g && g.numAttached == 4, 60f));
            var game = (GameManager_TargetThwack)GameManagerBase.instance;
            List<Color> colours = PlayerManager.instance.players.Select(p => p.playerColor).ToList();
            List<Color> painted = game.targets.Select(Colour).ToList();
            var paintedBy = new HashSet<int>();
            Assert.True(run.Until(() =>
            {
                for (int t = 0; t < game.targets.Count; t++)
                {
                    if (Colour(game.targets[t]) == painted[t]) continue;
                    painted[t] = Colour(game.targets[t]);
                    int seat = colours.IndexOf(painted[t]);
                    Assert.True(seat >= 0, "a target took no seat's colour");
                    Vector3 gap = LegacyGame.Body(seat).transform.position - game.targets[t].position;
                    Assert.True(new Vector2(gap.x, gap.z).magnitude < 2.2f, "seat " + seat + " painted a target it is not against");
                    paintedBy.Add(seat);
                }
                return PlayerManager.scoreConfirmations.ContainsKey(0);
            }, 150f), "Target Thwack confirmed no scores");

            Assert.True(game.gameTime > game.timeLimit);
            Assert.Contains(0, paintedBy);
            Assert.True(paintedBy.Count > 1, "no bot painted a target");
            for (int i = 0; i < 4; i++)
                Assert.Equal(System.Math.Min(1000, 300 * painted.Count(c => c == colours[i])), PlayerManager.scoreConfirmations[0][i]);
            run.AssertNoExceptions();
        }
    }

    // Each target of a seat's colour is worth (int)min(1000 / targets × 3, 1000): with 10 targets 300 each, the total
    // held at 1000; with 2 targets one is worth 1000.
    [Theory]
    [InlineData(10, 3, 900)]
    [InlineData(10, 4, 1000)]
    [InlineData(2, 1, 1000)]
    public void EachTargetOfYourColourIsWorthAShareOf1000(int targets, int owned, int score)
    {
        using (var run = new HostRun(""))
        {
            var game = LegacyGame.Start<GameManager_TargetThwack>(run, 8, LegacyGame.Human, LegacyGame.Human, LegacyGame.Empty, LegacyGame.Empty);
            game.targets.RemoveRange(targets, game.targets.Count - targets);
            for (int t = 0; t < targets; t++)
                game.targets[t].GetComponent<Renderer>().material.color = PlayerManager.instance.players[t < owned ? 0 : 1].playerColor;
            run.Until(() => false, 0.1f);
            Assert.Equal(score, game.scores[0]);
            Assert.Equal(targets > owned ? System.Math.Min(1000, (targets - owned) * (int)Mathf.Min(1000f / targets * 3f, 1000f)) : 0, game.scores[1]);
            run.AssertNoExceptions();
        }
    }

    // A goober that runs into a target paints it in its colour and makes it glow; a bot runs at one target, kept for the
    // whole round, and paints it.
    [Fact]
    public void AGooberRunningIntoATargetPaintsItItsColour()
    {
        using (var run = new HostRun(""))
        {
            var game = LegacyGame.Start<GameManager_TargetThwack>(run, 8, LegacyGame.Human, LegacyGame.Bot, LegacyGame.Empty, LegacyGame.Empty);
            LegacyGame.Body(0).transform.position = new Vector3(-10f, 0f, 7f);
            Transform followed = LegacyGame.Body(1).GetComponent<ControllerAI>().followThis;
            Assert.Contains(followed, game.targets);
            Assert.True(run.Until(() => Colour(followed) == PlayerManager.instance.players[1].playerColor, 5f));

            Transform target = game.targets.First(t => t != followed);
            Vector3 outwards = new Vector3(target.position.x, 0f, target.position.z).normalized;
            Rigidbody goober = LegacyGame.Body(0).GetComponent<Rigidbody>();
            goober.transform.position = new Vector3(target.position.x, 0f, target.position.z) - outwards * 1.7f;
            goober.velocity = outwards * 8f;
            Assert.True(run.Until(() => Colour(target) == PlayerManager.instance.players[0].playerColor, 1f));
            Assert.True(target.GetComponent<Renderer>().material.GetFloat("_GlowStrength") > 0f);
            Assert.Equal(followed, LegacyGame.Body(1).GetComponent<ControllerAI>().followThis);
            run.AssertNoExceptions();
        }
    }

    private static Color Colour(Transform target)
    {
        return target.GetComponent<TargetVFX>().r.material.color;
    }
}
