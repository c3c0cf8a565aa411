using System.Linq;
using UnityEngine;
using Xunit;

public class DungeonsTests
{
    // Started as the host's --scene option starts it: seat 0 walks north, east and then west across the floor, and the
    // bots, whose AI follows seat 0, come after it and gather round it once it stops. The camera keeps 13 up and 13 behind
    // the average of the four goobers' hips, looking at it. Nothing scores: at the time limit the round confirms 0 for
    // every seat.
    [Fact]
    public void TheBotsFollowSeatZeroUnderTheCameraAndTheRoundEndsAtItsTimeLimit()
    {
        using (var run = HostRun.Scene("Dungeons", "dungeons.txt"))
        {
            var game = run.Started<GameManager_Dungeons>();
            Transform camera = Camera.main.transform.root;
            Vector3 start = LegacyGame.Body(0).transform.position;
            float farthest = 0f;
            Assert.True(run.Until(() =>
            {
                Vector3 centre = Enumerable.Range(0, 4).Aggregate(Vector3.zero, (c, i) => c + game.controllers[i].ragdoll.muscles[0].transform.position) / 4f;
                Assert.True((camera.position - (centre + game.camOffset)).magnitude < 0.3f, "the camera at " + camera.position + " for " + centre);
                Assert.True(Vector3.Angle(camera.forward, centre - camera.position) < 2f);
                farthest = Mathf.Max(farthest, (LegacyGame.Body(0).transform.position - start).magnitude);
                return game.gameTime > 12f;
            }, 20f));
            Assert.True(farthest > 10f, "seat 0 walked " + farthest);
            for (int i = 1; i < 4; i++)
            {
                Assert.Equal(game.controllers[0].transform, game.controllers[i].GetComponent<ControllerAI>().followThis);
                Assert.True((LegacyGame.Body(i).transform.position - LegacyGame.Body(0).transform.position).magnitude < 3.5f, "bot " + i + " stayed behind");
            }
            Assert.True(run.Until(() => PlayerManager.scoreConfirmations.ContainsKey(0), 45f));
            Assert.True(game.gameTime > game.timeLimit);
            Assert.Equal(new[] { 0, 0, 0, 0 }, PlayerManager.scoreConfirmations[0].ToArray());
            Assert.True(run.Until(() => HostRun.InScene("OnlineScoreScene"), 10f));
            run.AssertNoExceptions();
        }
    }

    // A bot heads straight for seat 0, at a pace that grows with the distance, while it is more than 1.5 away, and stands
    // once within 1.5.
    [Theory]
    [InlineData(6f, true)]
    [InlineData(1.2f, false)]
    public void ABotHeadsForSeatZeroUntilItIsClose(float distance, bool heads)
    {
        using (var run = HostRun.Scene("Dungeons"))
        {
            var game = run.Started<GameManager_Dungeons>();
            Vector3 bot = LegacyGame.Body(1).transform.position;
            LegacyGame.Body(0).transform.position = bot + new Vector3(distance * 0.6f, 0f, distance * 0.8f);
            Vector3 movement = game.controllers[1].GetComponent<ControllerAI>().GetMovement(false);
            Vector3 expected = heads ? new Vector3(distance * 0.6f, 0f, distance * 0.8f) : Vector3.zero;
            Assert.True((movement - expected).magnitude < 0.001f, "moving " + movement);
            run.AssertNoExceptions();
        }
    }
}
