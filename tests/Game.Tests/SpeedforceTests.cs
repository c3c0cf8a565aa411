using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SpeedforceTests
{
    // From the start: the lobby picks Speedforce alone; seat 0 turns with the stick, the bots pick a new way every so
    // often (never back). Each goober lays a trail, and one that runs into another seat's trail dies where it is. Nothing
    // scores: the round confirms 0 for every seat at its time limit.
    [Fact]
    public void ARoundOfSpeedforceKillsByTrailsAndScoresNothingFromTheLobby()
    {
        using (var run = HostRun.Game("speedforce.txt"))
        {
            Assert.True(run.Until(() => GameManagerBase.instance is GameManager_Speedforce g && g.controllers.All(c => c != null), 60f));
            var game = (GameManager_Speedforce)GameManagerBase.instance;
            var turns = new HashSet<int>();
            var botWays = new HashSet<int>();
            var dead = new bool[4];
            Assert.True(run.Until(() =>
            {
                turns.Add(game.directions[0]);
                for (int i = 1; i < 4; i++) botWays.Add(game.directions[i]);
                for (int i = 0; i < 4; i++)
                    if (game.controllers[i].dead && !dead[i])
                    {
                        dead[i] = true;
                        Assert.True(OnTrailOfAnother(i), "seat " + i + " died off any other seat's trail");
                    }
                return PlayerManager.scoreConfirmations.ContainsKey(0);
            }, 150f), "Speedforce confirmed no scores");

            Assert.True(game.gameTime > game.timeLimit);
            Assert.Equal(new List<int> { 0, 0, 0, 0 }, PlayerManager.scoreConfirmations[0]);
            Assert.True(turns.Count >= 3, "seat 0 turned " + turns.Count + " ways");
            Assert.DoesNotContain(3, botWays);
            Assert.Contains(true, dead);
            run.AssertNoExceptions();
        }
    }

    // A goober that touches a trail dies unless the trail is its own. A goober held still (its controller's movement
    // off) keeps one piece of trail where it stands. (The two empty seats are skipped by the game's lookup of the seats'
    // goobers.)
    [Theory]
    [InlineData(1, true)]
    [InlineData(0, false)]
    public void TouchingAnotherSeatsTrailKills(int seat, bool dies)
    {
        using (var run = new HostRun(""))
        {
            var game = LegacyGame.Start<GameManager_Speedforce>(run, 7, LegacyGame.Human, LegacyGame.Human, LegacyGame.Empty, LegacyGame.Empty);
            foreach (PhysicalCharacterController held in game.controllers.Take(2)) held.GetComponent<ControllerAI>().enableMovement = false;
            Vector3 trail = LegacyGame.Body(0).GetComponentInChildren<TrailRendererCollider>().segments[0].GetPosition();
            LegacyGame.Body(seat).transform.position = new Vector3(trail.x + 0.3f, 0f, trail.z);
            Assert.Equal(dies, run.Until(() => game.controllers[seat].dead, 1f));
            Assert.Equal(dies, PlayerManager.instance.players[seat].isDead);
            Assert.Equal(dies, game.controllers[seat].ragdolling);
            Assert.False(game.controllers[1 - seat].dead);
            run.AssertNoExceptions();
        }
    }

    // A human's goober sets off its starting way with the stick idle. The stick's stronger axis, past 0.25, picks the
    // way it goes: right, forward, left or back; a weaker push, or both axes alike, keeps the way it has.
    [Fact]
    public void TheStickPicksOneOfFourWays()
    {
        using (var run = new HostRun(""))
        {
            var game = LegacyGame.Start<GameManager_Speedforce>(run, 7, LegacyGame.Human, LegacyGame.Empty, LegacyGame.Empty, LegacyGame.Empty);
            LegacyGame.Body(0).transform.position = Vector3.zero;
            Rewired.Player pad = Rewired.ReInput.players.GetPlayer(0);
            var steps = new (float x, float y, int way)[] { (0f, 0f, game.directions[0]), (0f, -0.3f, 3), (0.6f, -0.3f, 0), (0.2f, 0.2f, 0), (-0.1f, 0.9f, 1), (-0.5f, 0.2f, 2), (0.1f, 0.2f, 2), (0.4f, 0.4f, 2) };
            foreach (var (x, y, way) in steps)
            {
                pad.SetAxis("Left Stick X", x);
                pad.SetAxis("Left Stick Y", y);
                run.Until(() => false, 0.3f);
                Assert.Equal(way, game.directions[0]);
                Assert.Equal(game.GetDir(way), game.controllers[0].GetComponent<ControllerAI>().moveDir);
                Vector3 heading = game.controllers[0].GetComponent<Rigidbody>().velocity.normalized;
                Assert.True(Vector3.Dot(heading, game.GetDir(way)) > 0.9f, "going " + heading + " for way " + way);
            }
            run.AssertNoExceptions();
        }
    }

    // Whether a piece of another seat's trail lies against one of the seat's goober's colliders.
    private static bool OnTrailOfAnother(int seat)
    {
        Collider[] body = PlayerManager.instance.players[seat].player.GetComponentsInChildren<Collider>();
        foreach (ProcessTrigger piece in Object.FindObjectsOfType<ProcessTrigger>())
        {
            if (!piece.id.StartsWith("Ragdoll_") || piece.id == "Ragdoll_" + seat) continue;
            Bounds b = piece.GetComponent<Collider>().bounds;
            foreach (Collider c in body)
            {
                Bounds a = c.bounds;
                Vector3 gap = a.center - b.center;
                if (Mathf.Abs(gap.x) <= a.extents.x + b.extents.x + 0.5f && Mathf.Abs(gap.y) <= a.extents.y + b.extents.y + 0.5f
                    && Mathf.Abs(gap.z) <= a.extents.z + b.extents.z + 0.5f) return true;
            }
        }
        return false;
    }
}
