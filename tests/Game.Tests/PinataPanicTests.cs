using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PinataPanicTests
{
    // From the start: the lobby picks Piñata Panic alone; seat 0 walks back and forth under the piñata swinging its bat,
    // and the bats mid-swing knock candy out of it. Each candy a goober touches is gone and scores 1 for its seat; the
    // round ends at its time limit and confirms those scores.
    [Fact]
    public void ARoundOfPinataPanicScoresACandyAPickupFromTheLobby()
    {
        using (var run = HostRun.Game("pinatapanic.txt"))
        {
            Assert.True(run.Until(() => GameManagerBase.instance is GameManager_PinataPanic g && g.numAttached == 4, 60f));
            var game = (GameManager_PinataPanic)GameManagerBase.instance;
            var candy = new Dictionary<Pickup, Vector3>();
            var picked = new int[4];
            int dropped = 0;
            Assert.True(run.Until(() =>
            {
                foreach (Pickup gone in candy.Keys.Where(c => c == null).ToList())
                {
                    picked[Enumerable.Range(0, 4).OrderBy(i => Vector3.Distance(LegacyGame.Body(i).transform.position, candy[gone])).First()]++;
                    candy.Remove(gone);
                }
                foreach (Pickup c in Object.FindObjectsOfType<Pickup>())
                {
                    if (!candy.ContainsKey(c)) dropped++;
                    candy[c] = c.transform.position;
                }
                return PlayerManager.scoreConfirmations.ContainsKey(0);
            }, 150f), "Piñata Panic confirmed no scores");

            Assert.True(game.gameTime > game.timeLimit);
            Assert.True(picked[0] > 0, "seat 0 picked up no candy");
            Assert.InRange(picked.Sum(), 1, dropped);
            Assert.Equal(picked, PlayerManager.scoreConfirmations[0]);
            Assert.Equal(picked[0].ToString("D3"), game.scoreLabels[0].text);
            run.AssertNoExceptions();
        }
    }

    // A goober's bat knocks a candy out of the piñata when it comes against it mid-swing, and not otherwise.
    [Theory]
    [InlineData(true, 1)]
    [InlineData(false, 0)]
    public void ABatMidSwingKnocksCandyOutOfThePinata(bool swinging, int candy)
    {
        using (var run = new HostRun(""))
        {
            LegacyGame.Start<GameManager_PinataPanic>(run, 6, LegacyGame.Human, LegacyGame.Empty, LegacyGame.Empty, LegacyGame.Empty);
            var goober = LegacyGame.Body(0).GetComponent<PhysicalCharacterController>();
            Assert.NotNull(goober.weapon);
            if (swinging)
            {
                Rewired.ReInput.players.GetPlayer(0).SetButton("X", true);
                Assert.True(run.Until(() => goober.swingStateMonitor.isInState, 0.5f));
                Rewired.ReInput.players.GetPlayer(0).SetButton("X", false);
            }
            // Under the piñata, the bat's reach against it.
            Vector3 pinata = Object.FindObjectsOfType<Pinata>()[0].transform.position;
            goober.transform.position = new Vector3(pinata.x - 0.3f, 0f, pinata.z - 0.7f);
            Assert.False(run.Until(() => Object.FindObjectsOfType<Pickup>().Length > candy, 0.3f));
            Assert.Equal(candy, Object.FindObjectsOfType<Pickup>().Length);
            run.AssertNoExceptions();
        }
    }

    // A candy that lands on the floor stays there; one that a goober touches is gone and scores 1 for the goober's seat,
    // a bot's as well.
    [Fact]
    public void ACandyAGooberTouchesScoresOneForItsSeat()
    {
        using (var run = new HostRun(""))
        {
            var game = LegacyGame.Start<GameManager_PinataPanic>(run, 6, LegacyGame.Human, LegacyGame.Empty, LegacyGame.Bot, LegacyGame.Empty);
            Object.FindObjectsOfType<Pinata>()[0].DropCandy();
            Pickup onFloor = Object.FindObjectsOfType<Pickup>()[0];
            Assert.False(run.Until(() => onFloor == null, 3f));
            Assert.InRange(onFloor.transform.position.y, 0.1f, 0.3f);

            onFloor.transform.position = LegacyGame.Body(2).transform.position + new Vector3(0f, 2.5f, 0f);
            Assert.True(run.Until(() => onFloor == null, 1f));
            Assert.Equal(new List<int> { 0, 0, 1, 0 }, game.scores);
            run.AssertNoExceptions();
        }
    }
}
