using System.Linq;
using UnityEngine;
using Xunit;

public class FingergunsTests
{
    // From the start: the lobby picks Fingerguns alone; seat 0 shoots the middle target, where every crosshair starts,
    // then moves its crosshair right one target and shoots, and up one and shoots. Each shot meets the target under
    // the crosshair, which takes seat 0's colour; the bots stand by, and nothing scores, so the round confirms 0 for
    // every seat at its time limit. The clock counts down the time left, and the five-second warning waits for the
    // end: a couple of seconds in, the clock shows the time left and no countdown is up.
    [Fact]
    public void ARoundOfFingergunsPaintsTheTargetsSeat0ShootsFromTheLobby()
    {
        using (var run = HostRun.Game("fingerguns.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("Fingerguns") && GameManagerBase.instance.gameStarted, 60f));
            var game = (GameManager_Fingerguns)GameManagerBase.instance;
            Assert.True(run.Until(() => game.gameTime >= 2f, 10f));
            Assert.Equal((game.timeLimit - game.gameTime).ToString("0"), game.gameTimer.text);
            Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "Countdown(Clone)");
            var confirmed = run.UntilConfirmed("Fingerguns");

            Assert.Equal(3, log.Of<Game_TriggerAction>().Count(e => e.onlineIndex == 0));
            Assert.Equal(new[] { 7, 8, 3 }, log.Of<TileBrawl_TargetEvent>().Select(e => e.tileNum).ToArray());
            Assert.All(log.Of<TileBrawl_TargetEvent>(), e => Assert.Equal(0, e.onlineIndex));
            foreach (TargetVFX target in game.targets)
            {
                bool hit = target.index == 7 || target.index == 8 || target.index == 3;
                Assert.Equal(hit ? 0 : -1, target.owner);
                Assert.Equal(hit, PlayerManager.instance.players[0].playerColor == target.r.material.color);
            }
            Assert.Equal(new[] { 0, 0, 0, 0 }, confirmed.ToArray());
            run.AssertNoExceptions();
        }
    }

    // A seat's stick moves its crosshair crosshairsSpeed a Bolt frame at full tilt (twice that while the seat has a
    // powerup, which Game_EnableZombie gives it), over the wall and no further than x -8..8, y -6..6; the goober turns
    // after it, 50° to the right at the right edge.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheStickMovesTheCrosshairWithinTheWallAndTurnsTheGoober(bool powerup)
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_Fingerguns>(34, "HB--");
            var goober = game.characters[0].GetComponent<NetworkedGooberFingergunsController>();
            Transform crosshair = game.characterObjects[0].transform;
            Assert.Equal(new Vector3(0f, 0f, 22f), crosshair.position);
            if (powerup)
            {
                Game_EnableZombie special = Game_EnableZombie.Create();
                special.index = 0;
                special.Send();
                Assert.True(run.Until(() => game.hasPowerup[0] > 0f, 0.2f));
            }

            Rewired.Player pad = Rewired.ReInput.players.GetPlayer(0);
            pad.SetAxis("Left Stick X", 1f);
            int frames = 0;
            Assert.True(run.Until(() => ++frames == 4, 1f));
            pad.SetAxis("Left Stick X", 0f);
            float perFrame = goober.crosshairsSpeed * (powerup ? 2f : 1f);
            float steps = crosshair.position.x / perFrame;
            Assert.Equal(System.MathF.Round(steps), steps, 3);
            Assert.InRange(steps, 8f, 11f);

            pad.SetAxis("Left Stick X", 1f);
            pad.SetAxis("Left Stick Y", 1f);
            Assert.False(run.Until(() => false, 1f));
            Assert.Equal(new Vector3(8f, 6f, 22f), crosshair.position);
            Assert.Equal(50f, goober.transform.rotation.eulerAngles.y, 2);
            run.AssertNoExceptions();
        }
    }

    // A press of A shoots (Game_TriggerAction) from the goober's hand through its crosshair: the target the shot meets
    // takes the shooter's colour (TileBrawl_TargetEvent with its index); a shot between targets meets none. The seat
    // shoots again only once shootDelay has passed.
    [Theory]
    [InlineData(3f, 3f, 3)]
    [InlineData(1.5f, 1.5f, -1)]
    public void AShotPaintsTheTargetUnderTheCrosshairOnceAShootDelay(float x, float y, int tile)
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            var game = run.Round<GameManager_Fingerguns>(34, "HB--");
            game.characterObjects[0].transform.position = new Vector3(x, y, 22f);
            run.Press("A");
            run.Press("A");
            Assert.Single(log.Of<Game_TriggerAction>());
            Assert.Equal(tile == -1 ? new int[0] : new[] { tile }, log.Of<TileBrawl_TargetEvent>().Select(e => e.tileNum).ToArray());
            Assert.Equal(tile == -1 ? 0 : 1, game.targets.Count(t => t.owner == 0));
            Assert.Equal(game.targets.Where(t => t.owner == 0), game.targets.Where(t => t.r.material.color == PlayerManager.instance.players[0].playerColor));

            run.Until(() => false, game.shootDelay);
            run.Press("A");
            Assert.Equal(2, log.Of<Game_TriggerAction>().Count());
            run.AssertNoExceptions();
        }
    }

    // While a seat has a powerup it shoots without a press, once every shootDelay, until powerupTime runs out.
    [Fact]
    public void APowerupShootsUnaskedUntilItRunsOut()
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            var game = run.Round<GameManager_Fingerguns>(34, "HB--");
            Game_EnableZombie special = Game_EnableZombie.Create();
            special.index = 0;
            special.Send();
            Assert.True(run.Until(() => game.hasPowerup[0] > 0f, 0.2f));
            Assert.True(run.Until(() => game.hasPowerup[0] == 0f, game.powerupTime + 0.5f));
            int shots = log.Of<Game_TriggerAction>().Count();
            Assert.InRange(shots, game.powerupTime / game.shootDelay - 1f, game.powerupTime / game.shootDelay + 1f);
            Assert.All(log.Of<Game_TriggerAction>(), e => Assert.Equal(0, e.onlineIndex));
            Assert.False(run.Until(() => log.Of<Game_TriggerAction>().Count() > shots, 1f));
            run.AssertNoExceptions();
        }
    }
}
