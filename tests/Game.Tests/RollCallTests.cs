using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class RollCallTests
{
    // From the start: the lobby picks Roll Call alone. The server sends one seed once the four thinking goobers have
    // attached, the seats are confirmed, and the round starts; seat 0 shows its guess, steps it up three times and down
    // once, then hides it, while every goober's face changes at random. A press is read in each Bolt frame of the frame
    // it falls in. Nothing in the game scores, so the round confirms 0 for every seat at its time limit.
    [Fact]
    public void ARoundOfRollCallTakesSeatZerosGuessAndConfirmsZeroFromTheLobby()
    {
        using (var run = HostRun.Game("rollcall.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("RollCall") && GameManagerBase.instance.gameStarted, 60f));
            var game = (GameManager_RollCall)GameManagerBase.instance;
            Assert.Equal(game.seed, log.Of<Game_SendRandomSeed>().Single().seed);
            Assert.Equal(new[] { 0, 1, 2, 3 }, log.Of<Game_ConfirmationEvent>().Select(e => e.onlineIndex).OrderBy(i => i).ToArray());
            var thinkers = game.characters.Select(c => c.GetComponent<NetworkedGooberThinkingController>()).ToArray();
            var faces = thinkers.Select(t => t.state.expressionFace).ToArray();
            bool shown = false, faceChanged = false;
            Assert.True(run.Until(() =>
            {
                shown |= thinkers[0].state.show;
                faceChanged |= thinkers.Any(t => t.state.expressionFace != faces[t.onlineIndex]);
                return game.gameOver;
            }, 60f));

            int boltFrames = Mathf.RoundToInt(GameHost.Options.FrameTime / Time.fixedDeltaTime);
            Assert.True(shown);
            Assert.False(thinkers[0].state.show);
            Assert.Equal(boltFrames * (3 - 1), thinkers[0].state.guess);
            Assert.All(thinkers.Skip(1), t => Assert.Equal(0, t.state.guess));
            Assert.True(faceChanged);
            Assert.True(game.gameTime > game.timeLimit);
            Assert.Equal(new[] { 0, 0, 0, 0 }, run.UntilConfirmed("RollCall").ToArray());
            run.AssertNoExceptions();
        }
    }

    // The thinking goober's buttons, one Bolt frame a frame as at 60 frames a second: jump shows the guess, pickup (B)
    // steps it up and punch (X) down; a bot's goober reads only its AI's cached presses, which nothing sets.
    [Theory]
    [InlineData(0, "A", true, 0)]
    [InlineData(0, "B", false, 1)]
    [InlineData(0, "X", false, -1)]
    [InlineData(1, "A", false, 0)]
    public void TheThinkingGoobersButtonsShowAndStepItsGuess(int seat, string button, bool show, int guess)
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_RollCall>(36, "HB--");
            GameHost.Options.FrameTime = Time.fixedDeltaTime;
            var thinker = game.characters[seat].GetComponent<NetworkedGooberThinkingController>();
            Rewired.Player pad = Rewired.ReInput.players.GetPlayer(seat);
            pad.SetButton(button, true);
            GameHost.Step();
            GameHost.Step();
            pad.SetButton(button, false);
            GameHost.Step();
            Assert.Equal(show, thinker.state.show);
            Assert.Equal(guess, thinker.state.guess);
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
            var game = run.Round<GameManager_RollCall>(36, seats);
            for (int i = 0; i < 4; i++) game.waitingForResponse[i] = true;
            Assert.False(game.AllReady());
            game.ReceivedConfirmationEvent(0);
            Assert.Equal(ready, game.AllReady());
            run.AssertNoExceptions();
        }
    }
}
