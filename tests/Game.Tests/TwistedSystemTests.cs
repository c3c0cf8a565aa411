using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class TwistedSystemTests
{
    // From the start: the lobby picks Twisted System alone. The server sends one seed once the four cars have attached,
    // the seats are confirmed, and the round starts; seat 0's car drives up and stops at the raised blocker in front of
    // it, drives right along the row to the east wall, and honks twice: each horn plays the car alarm at its car. The
    // bots' cars stand. Nothing in the game scores, so the round confirms 0 for every seat at its time limit.
    [Fact]
    public void ARoundOfTwistedSystemHonksAtSeatZerosCarAndConfirmsZeroFromTheLobby()
    {
        using (var run = HostRun.Game("twistedsystem.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("TwistedSystem") && GameManagerBase.instance.gameStarted, 60f));
            var game = (GameManager_TwistedSystem)GameManagerBase.instance;
            Assert.Equal(game.seed, log.Of<Game_SendRandomSeed>().Single().seed);
            Assert.Equal(new[] { 0, 1, 2, 3 }, log.Of<Game_ConfirmationEvent>().Select(e => e.onlineIndex).OrderBy(i => i).ToArray());
            Transform[] cars = game.characters.Select(c => c.transform).ToArray();
            Vector3[] spawns = cars.Select(c => c.position).ToArray();
            Transform blocker = Object.FindObjectsOfType<TwistedSystemBlocker>().Single(b => b.index == 1).transform;
            var alarms = new HashSet<AudioManagerClip>();
            float nearest = float.MaxValue, closest = float.MinValue;
            Assert.True(run.Until(() =>
            {
                foreach (AudioManagerClip clip in Object.FindObjectsOfType<AudioManagerClip>())
                    if (clip.source.clip.name == "carAlarm" && alarms.Add(clip))
                        nearest = Mathf.Min(nearest, Vector3.Distance(clip.transform.position, cars[0].position));
                closest = Mathf.Max(closest, cars[0].position.z);
                return game.gameOver;
            }, 60f));

            Assert.Equal(new[] { 0, 0 }, log.Of<Game_TriggerAction>().Select(e => e.onlineIndex).ToArray());
            Assert.Equal(2, alarms.Count);
            Assert.True(nearest < 0.01f);
            Assert.True(closest < blocker.position.z - 1f);
            Assert.True(cars[0].position.x > 10f);
            for (int i = 1; i < 4; i++) Assert.True(Vector3.Distance(spawns[i], cars[i].position) < 0.01f);
            Assert.True(game.gameTime > game.timeLimit);
            Assert.Equal(new[] { 0, 0, 0, 0 }, run.UntilConfirmed("TwistedSystem").ToArray());
            run.AssertNoExceptions();
        }
    }

    // A seat's car drives along its stick and honks with jump (A), which plays the car alarm at it; a bot's car has no
    // pad, and neither drives nor honks.
    [Theory]
    [InlineData(0, true)]
    [InlineData(1, false)]
    public void APlayersCarDrivesAndHonksABotsStands(int seat, bool drives)
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_TwistedSystem>(38, "HB--");
            EventLog log = EventLog.Start();
            Transform car = game.characters[seat].transform;
            Vector3 start = car.position;
            Rewired.Player pad = Rewired.ReInput.players.GetPlayer(seat);
            pad.SetAxis("Left Stick X", 1f);
            pad.SetButton("A", true);
            for (int i = 0; i < 5; i++) GameHost.Step();
            Assert.Equal(drives, car.position.x > start.x + 0.1f);
            Assert.Equal(0f, car.position.z - start.z, 3);
            Assert.Equal(drives ? 1 : 0, log.Of<Game_TriggerAction>().Count(e => e.onlineIndex == seat));
            Assert.Equal(drives, Object.FindObjectsOfType<AudioManagerClip>().Any(c => c.source.clip.name == "carAlarm"));
            run.AssertNoExceptions();
        }
    }

    // A blocker shows one of its two states: raised, its barrier stops a car that drives at it; lowered, only its plate
    // is left and the car drives over it.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ARaisedBlockerStopsACarALoweredOneLetsItThrough(bool up)
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_TwistedSystem>(38, "H---");
            TwistedSystemBlocker blocker = Object.FindObjectsOfType<TwistedSystemBlocker>().Single(b => b.index == 1);
            blocker.SetState(up);
            Assert.Equal(up, blocker.upGameObject.activeSelf);
            Assert.Equal(!up, blocker.downGameObject.activeSelf);
            Rewired.ReInput.players.GetPlayer(0).SetAxis("Left Stick Y", 1f);
            for (int i = 0; i < 20; i++) GameHost.Step();
            Assert.Equal(up, game.characters[0].transform.position.z < blocker.transform.position.z);
            run.AssertNoExceptions();
        }
    }

    // The round waits on the seed's confirmations: a seat among the humans that has not confirmed holds it, a bot's
    // seat past them does not.
    [Theory]
    [InlineData("HB--", true)]
    [InlineData("HH--", false)]
    public void TheRoundWaitsForEveryHumanSeatsConfirmation(string seats, bool ready)
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_TwistedSystem>(38, seats);
            for (int i = 0; i < 4; i++) game.waitingForResponse[i] = true;
            Assert.False(game.AllReady());
            game.ReceivedConfirmationEvent(0);
            Assert.Equal(ready, game.AllReady());
            run.AssertNoExceptions();
        }
    }
}
