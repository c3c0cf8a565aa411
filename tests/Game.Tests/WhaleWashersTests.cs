using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

public class WhaleWashersTests
{
    // Adds the last frame's time to each seat whose goober a jet's trigger holds, once for each such jet.
    private static void AddTimeInJets(GameManager_WhaleWashers game, float[] seconds)
    {
        float dt = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;
        foreach (OverlappingTrigger jet in new[] { game.waterTrigger, game.waterTrigger2 })
            foreach (GameObject o in jet.overlappingObjects)
                if (o != null && o.GetComponent<NetworkedGooberController>() != null) seconds[o.GetComponent<NetworkedGooberController>().onlineIndex] += dt;
    }

    // From the start: the lobby picks Whale Washers alone; seat 0 walks to the middle the jets wander over and stands
    // there, the bots walk about. Each seat scores its time in the jets (counted twice inside both) /20*1000, capped at
    // 1000, and the round confirms those scores at its time limit.
    [Fact]
    public void ARoundOfWhaleWashersScoresTimeInTheJetsFromTheLobby()
    {
        using (var run = HostRun.Game("whale-washers.txt"))
        {
            var seconds = new float[4];
            bool over = false;
            Assert.True(run.Until(() =>
            {
                if (HostRun.InScene("WhaleWashers") && GameManagerBase.instance is GameManager_WhaleWashers game)
                {
                    if (!over) AddTimeInJets(game, seconds);
                    over = game.gameOver;
                }
                return PlayerManager.scoreConfirmations.ContainsKey(0);
            }, 150f));
            var washers = (GameManager_WhaleWashers)GameManagerBase.instance;
            List<int> confirmed = PlayerManager.scoreConfirmations[0];
            Assert.True(washers.gameTime > washers.timeLimit);
            Assert.True(seconds[0] > 0f, "seat 0 was never in a jet");
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(seconds[i], washers.scoreTimes[i], 3);
                Assert.Equal(Mathf.Min(1000, (int)(washers.scoreTimes[i] / 20 * 1000)), confirmed[i]);
            }
            run.AssertNoExceptions();
        }
    }

    // A goober standing in one jet scores its time there, in both jets twice that, and no more than 1000.
    [Theory]
    [InlineData(1, 0.01f, 50)]
    [InlineData(2, 0.01f, 100)]
    [InlineData(2, 19.5f, 1000)]
    public void TimeInAJetScoresDoubleInsideBothUpTo1000(int jets, float secondsBefore, int score)
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_WhaleWashers>(19, "H---");
            game.waterSpeed = new AnimationCurve(new Keyframe(0f, 0f));
            Vector3 spot = game.controllers[0].transform.position;
            spot.y = 0f;
            game.waterTransform.position = spot;
            game.waterTransform2.position = jets == 2 ? spot : -spot;
            game.scoreTimes[0] = secondsBefore;
            for (int i = 0; i < 20; i++) GameHost.Step();
            Assert.Equal(secondsBefore + 20 * 0.05f * jets, game.scoreTimes[0], 3);
            Assert.Equal(score, game.scores[0]);
        }
    }

    // The server sends the first jet towards a point at 10% to 100% of maxRadius from the centre and picks another when
    // the jet gets there or its timer runs out; the second jet goes to the point mirrored through the centre, so the
    // two, starting mirrored, stay mirrored.
    [Fact]
    public void TheJetsWanderAroundTheCentreMirroringEachOther()
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_WhaleWashers>(19, "H---");
            var targets = new HashSet<Vector3>();
            bool arrived = false;
            for (int i = 0; i < 400; i++)
            {
                GameHost.Step();
                Vector3 centre = 2f * game.center.position;
                Assert.True((game.currentTarget + game.currentTarget2 - centre).magnitude < 1e-4f);
                Assert.True((Flat(game.waterTransform.position) + Flat(game.waterTransform2.position) - centre).magnitude < 1e-3f);
                Assert.InRange(Vector3.Distance(game.currentTarget, game.center.position), 0.1f * game.maxRadius - 1e-4f, game.maxRadius + 1e-4f);
                arrived |= Vector3.Distance(Flat(game.waterTransform.position), Flat(game.currentTarget)) < game.targetTreshold;
                targets.Add(game.currentTarget);
            }
            Assert.True(arrived && targets.Count > 2);
        }
    }

    private static Vector3 Flat(Vector3 v)
    {
        return new Vector3(v.x, 0f, v.z);
    }
}
