using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShowerSimulatorTests
{
    // Started as the host's --scene option starts it: seat 0 walks off the dusty floor into the shower, stands under it,
    // and walks back; the bots stand on the floor (the game gives them nothing to do). Under the shower seat 0's dirt
    // falls (and on below 0, unclamped) and nowhere else; every seat's dirt tints its goober and fades its dust, which
    // follows its ragdoll's hips and gives off only on the floor's "Particles". Nothing scores: at the time limit the
    // round confirms 0 for every seat.
    [Fact]
    public void TheShowerWashesSeatZeroAndTheRoundEndsAtItsTimeLimit()
    {
        using (var run = HostRun.Scene("ShowerSimulator", "showersimulator.txt"))
        {
            var game = run.Started<GameManager_ShowerSimulatorold>();
            Bounds shower = Object.FindObjectsOfType<ProcessTrigger>().First(t => t.id == "Shower").GetComponent<Collider>().bounds;
            var dusting = new List<bool>();
            float last = game.dirtAmount[0];
            Assert.True(run.Until(() =>
            {
                Vector3 gap = LegacyGame.Body(0).transform.position - shower.center;
                bool inShower = Mathf.Abs(gap.x) < shower.extents.x + 1f && Mathf.Abs(gap.z) < shower.extents.z + 1f;
                if (game.dirtAmount[0] != last) Assert.True(inShower, "seat 0's dirt fell outside the shower");
                last = game.dirtAmount[0];
                if (dusting.Count == 0 || dusting[dusting.Count - 1] != game.dustParticles[0].emission.enabled)
                    dusting.Add(game.dustParticles[0].emission.enabled);
                return game.gameTime > 10f;
            }, 20f));
            Assert.Equal(new[] { true, false, true }, dusting);
            Assert.True(game.dirtAmount[0] < 0f, "seat 0's dirt is " + game.dirtAmount[0]);
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(i == 0 ? game.dirtAmount[0] : 1f, game.dirtAmount[i]);
                Assert.Equal(game.dirtAmount[i], Tint(i));
                Assert.Equal(Mathf.Clamp01(game.dirtAmount[i] - 0.2f), DustAlpha(game, i), 3);
                Assert.Equal(game.controllers[i].ragdoll.muscles[0].joint.transform.position, game.dustParticles[i].transform.position);
            }
            Assert.True(run.Until(() => PlayerManager.scoreConfirmations.ContainsKey(0), 50f));
            Assert.True(game.gameTime > game.timeLimit);
            Assert.Equal(new[] { 0, 0, 0, 0 }, PlayerManager.scoreConfirmations[0].ToArray());
            Assert.True(run.Until(() => HostRun.InScene("OnlineScoreScene"), 10f));
            run.AssertNoExceptions();
        }
    }

    // A seat's dirt tints its goober as it is, and its dust shows 0.2 less of it, held within 0..1. The round runs with
    // an empty seat, whose missing goober the game skips.
    [Theory]
    [InlineData(0.5f, 0.3f)]
    [InlineData(0.1f, 0f)]
    public void DirtTintsTheGooberAndFadesItsDust(float dirt, float alpha)
    {
        using (var run = HostRun.Scene("ShowerSimulator"))
        {
            Assert.True(run.Until(() => TransitionManager.instance != null && TransitionManager.instance.transitionController != null
                && TransitionManager.instance.transitionController.sceneToLoad == "ShowerSimulator", 5f));
            PlayerManager.instance.players[2].isEnabled = false;
            var game = run.Started<GameManager_ShowerSimulatorold>();
            game.dirtAmount[1] = dirt;
            run.Until(() => false, 0.1f);
            Assert.Equal(dirt, Tint(1));
            Assert.Equal(alpha, DustAlpha(game, 1), 3);
            Assert.Null(game.controllers[2]);
            run.AssertNoExceptions();
        }
    }

    private static float Tint(int seat)
    {
        return LegacyGame.Body(seat).GetComponent<CharacterModel>().bodyRenderers[0].material.GetFloat("_TintAmount");
    }

    private static float DustAlpha(GameManager_ShowerSimulatorold game, int seat)
    {
        return game.dustParticles[seat].GetComponent<Renderer>().material.color.a;
    }
}
