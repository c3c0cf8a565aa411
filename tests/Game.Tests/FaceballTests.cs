using System.Linq;
using UnityEngine;
using Xunit;

public class FaceballTests
{
    // From the start: the lobby picks Faceball alone; seat 0 heads for the ball and dashes, then backs off and drives in
    // again, the bots head for the ball. The last bubble to come within reach of the ball holds it, the ball takes its
    // colour, and every second it holds it scores 50 (at most 1000); a seat that never held it confirms 0.
    [Fact]
    public void ARoundOfFaceballScores50ASecondOfHoldingTheBallFromTheLobby()
    {
        using (var run = HostRun.Game("faceball.txt"))
        {
            Assert.True(run.Until(() => HostRun.InScene("Faceball") && GameManagerBase.instance.gameStarted, 60f));
            var game = (GameManager_Faceball)GameManagerBase.instance;
            Vector3 spawn = game.controllers[0].transform.position;
            var held = new float[4];
            float last = game.gameTime;
            Assert.True(run.Until(() =>
            {
                if (game.playerHasBall >= 0 && game.gameTime < game.timeLimit) held[game.playerHasBall] += game.gameTime - last;
                last = game.gameTime;
                return game.gameOver;
            }, 60f));
            Assert.True(Vector3.Distance(spawn, game.controllers[0].transform.position) > 3f, "seat 0 did not drive");
            Assert.Contains(held, h => h > 0f);
            Color holder = PlayerManager.instance.colors[PlayerManager.instance.players[game.playerHasBall].PlayerColorIndex].color;
            Assert.Equal(holder, game.faceball.GetComponent<SetColor>().color);
            var confirmed = run.UntilConfirmed("Faceball");
            for (int i = 0; i < 4; i++)
                Assert.InRange(confirmed[i], Mathf.Min(1000, Mathf.RoundToInt(held[i] * 50)) - 1, Mathf.Min(1000, Mathf.RoundToInt(held[i] * 50)) + 1);
            run.AssertNoExceptions();
        }
    }

    // Seat 1's bubble comes within reach of the ball (4) or stops short of it, then seat 0's may come within reach on the
    // other side: the last to come within reach holds the ball (seat 1, still within reach, does not take it back), the
    // ball takes its colour, each step within reach sets off an explosion, and the holder scores 50 a second.
    [Theory]
    [InlineData(3.9f, false, 1)]
    [InlineData(4.1f, false, -1)]
    [InlineData(3.9f, true, 0)]
    public void TheBallGoesToTheLastBubbleToComeWithinReachAndScores50ASecond(float reach, bool seat0Follows, int holder)
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_Faceball>(29, "HH--");
            Vector3 ball = game.faceball.transform.position;
            Place(game.controllers[1], ball + new Vector3(reach, 0f, 0f));
            run.Until(() => false, 0.1f);
            if (seat0Follows) Place(game.controllers[0], ball - new Vector3(reach, 0f, 0f));
            run.Until(() => false, 0.1f);
            Assert.Equal(holder, game.playerHasBall);
            Assert.Equal(holder >= 0, Object.FindObjectsOfType<ScreenShaker>().Length > 0);
            if (holder < 0) return;
            Color colour = PlayerManager.instance.colors[PlayerManager.instance.players[holder].PlayerColorIndex].color;
            Assert.Equal(colour, game.faceball.GetComponent<SetColor>().color);

            int before = game.scores[holder], other = game.scores[1 - holder];
            float start = game.gameTime;
            run.Until(() => false, 1f);
            Assert.InRange(game.scores[holder] - before, Mathf.RoundToInt((game.gameTime - start) * 50) - 3, Mathf.RoundToInt((game.gameTime - start) * 50) + 3);
            Assert.Equal(other, game.scores[1 - holder]);
            run.AssertNoExceptions();
        }
    }

    // PhysicsManager steps Faceball: each frame it polls the ball's inputs, and after the step the game's own check puts
    // a bubble that has fallen below −15 back at its spawn, its smoothed proxy with it.
    [Fact]
    public void EachStepPollsTheBallAndPutsAFallenBubbleBackAtItsSpawn()
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_Faceball>(29, "HH--");
            run.Until(() => false, 0.1f);
            Assert.True(game.faceball.localInputs.ContainsKey(PhysicsManager.instance.currentFrame));
            NetworkedBubbleControllerBehaviour bubble = game.controllers[1];
            Place(bubble, new Vector3(0f, -14.9f, 0f));
            Assert.True(run.Until(() => bubble.transform.position.y > 0f, 0.5f));
            Vector3 spawn = game.spawns[1].position;
            Assert.True(Vector3.Distance(spawn, bubble.transform.position) < 0.5f, bubble.transform.position.ToString());
            Assert.True(Vector3.Distance(spawn, bubble.proxy.transform.position) < 0.5f, bubble.proxy.transform.position.ToString());
            run.AssertNoExceptions();
        }
    }

    private static void Place(NetworkedBubbleControllerBehaviour bubble, Vector3 position)
    {
        bubble.transform.position = position;
        bubble.proxy.transform.position = position;
    }
}
