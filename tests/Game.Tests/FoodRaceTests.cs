using System.Linq;
using UnityEngine;
using Xunit;

public class FoodRaceTests
{
    private const string Buttons = "ABXY";

    // From the start: the lobby picks Food Race alone; seat 0 flicks the stick down, left, up and right in turn while its
    // dish shows, the bots press their dishes' buttons. A press that matches the dish's next button moves on (five score
    // 50 and bring the next dish), any other sends the dish back to its first button and costs 25 (the score held at 0):
    // seat 0 confirms what its presses give by those rules, each bot 50 for each dish it ate.
    [Fact]
    public void ARoundOfFoodRaceScores50ADishAndCosts25AWrongButtonFromTheLobby()
    {
        using (var run = HostRun.Game("food-race.txt"))
        {
            EventLog log = EventLog.Start();
            Assert.True(run.Until(() => HostRun.InScene("FoodRace") && GameManagerBase.instance is GameManager_FoodRace, 60f));
            var game = (GameManager_FoodRace)GameManagerBase.instance;
            bool shown = false;
            int pos = 0, dish = 0, score = 0, seen = 0, right = 0, wrong = 0;
            Assert.True(run.Until(() =>
            {
                bool nowShown = game.playerOneSequence.Count != 0;
                var presses = log.Of<Game_EatingInput>().ToList();
                foreach (Game_EatingInput press in presses.Skip(seen).Where(e => e.onlineIndex == 0))
                {
                    if (!shown && !nowShown) continue;
                    if (Buttons[press.input] == game.inputSequence[dish * 5 + pos])
                    {
                        right++;
                        if (++pos == 5)
                        {
                            pos = 0;
                            dish++;
                            score = Mathf.Min(1000, score + 50);
                        }
                    }
                    else
                    {
                        wrong++;
                        pos = 0;
                        score = Mathf.Max(0, score - 25);
                    }
                }
                seen = presses.Count;
                shown = nowShown;
                Assert.Equal(pos, game.currentPosInSequence[0]);
                Assert.Equal(dish, game.sequencePos[0]);
                return game.gameOver;
            }, 60f));
            var confirmed = run.UntilConfirmed("FoodRace");

            Assert.True(right > 0 && wrong > 0, right + " right, " + wrong + " wrong");
            Assert.Equal(score, confirmed[0]);
            for (int i = 1; i < 4; i++)
                Assert.Equal(Mathf.Min(1000, 50 * game.sequencePos[i]), confirmed[i]);
            Assert.True(confirmed.Skip(1).All(s => s > 0));
            run.AssertNoExceptions();
        }
    }

    // Every seat confirms the server's seed; the 200 buttons are System.Random(seed) over A, B, X and Y; the eating clip
    // hands each goober its food, which comes to the point before its mouth, and the seat's first dish of five shows.
    [Fact]
    public void TheSequenceComesFromTheSeedAndTheFirstDishShowsOnceTheFoodIsTaken()
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_FoodRace>(31, "HH--");
            Assert.InRange(game.seed, 0, 254);
            Assert.False(game.waitingForResponse[0] || game.waitingForResponse[1]);
            var random = new System.Random(game.seed);
            Assert.Equal(Enumerable.Range(0, 200).Select(_ => Buttons[random.Next(0, 4)]), game.inputSequence);

            Assert.True(run.Until(() => game.playerOneSequence.Count == 5, 3f));
            Assert.Same(game.controllers[0].GetComponent<EatingAnimationCallbacks>(), game.cb[0]);
            Assert.True(Vector3.Distance(game.cb[0].objectHoldPosition.position, game.currentFood[0].transform.position) < 0.01f);
            string first = new string(game.inputSequence.Take(5).ToArray());
            Assert.Equal(first, string.Concat(game.playerOneSequence));
            Assert.Equal(first, string.Concat(game.buttonUis[0].characters.Select(c => c.GetComponent<ControllerButton>().button.ToString())));
            run.AssertNoExceptions();
        }
    }

    // The stick presses as it changes direction, past 0.2: down A, left X, up Y, right B; held, it presses once.
    [Fact]
    public void StickDirectionsPressABXAndY()
    {
        using (var run = new HostRun(""))
        {
            EventLog log = EventLog.Start();
            run.Round<GameManager_FoodRace>(31, "HH--");
            Rewired.Player pad = Rewired.ReInput.players.GetPlayer(0);
            foreach (var (x, y) in new[] { (0f, -1f), (-1f, 0f), (0f, 1f), (1f, 0f) })
            {
                pad.SetAxis("Left Stick X", x);
                pad.SetAxis("Left Stick Y", y);
                run.Until(() => false, 0.2f);
                pad.SetAxis("Left Stick X", 0f);
                pad.SetAxis("Left Stick Y", 0f);
                run.Until(() => false, 0.1f);
            }
            Assert.Equal(new[] { 0, 2, 3, 1 }, log.Of<Game_EatingInput>().Where(e => e.onlineIndex == 0).Select(e => e.input));
            run.AssertNoExceptions();
        }
    }

    // Five right buttons eat the dish: +50, the food goes back to its spot and the next five buttons show once it is
    // back at the mouth. A wrong button sends the dish back to its first button, its food whole, for -25. After the time limit a
    // press changes nothing.
    [Theory]
    [InlineData(5, false, 150, 1, 0)]
    [InlineData(2, true, 75, 0, 0)]
    public void FiveRightButtonsScore50AndAWrongOneCosts25(int rightPresses, bool thenWrong, int score, int dishes, int position)
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_FoodRace>(31, "HH--");
            Assert.True(run.Until(() => game.playerOneSequence.Count == 5, 3f));
            game.scores[0] = 100;
            for (int i = 0; i < rightPresses; i++) Press(game, game.inputSequence[i]);
            if (thenWrong) Press(game, Buttons.First(b => b != game.inputSequence[rightPresses]));
            Assert.Equal(score, game.scores[0]);
            Assert.Equal(dishes, game.sequencePos[0]);
            Assert.Equal(position, game.currentPosInSequence[0]);
            Assert.Equal(Vector3.one, game.currentFood[0].transform.localScale);
            if (dishes == 1)
            {
                Assert.Equal(game.foodSpawns[0].position, game.currentFood[0].transform.position);
                Assert.True(run.Until(() => game.playerOneSequence.Count == 5, 2f));
                Assert.Equal(new string(game.inputSequence.Skip(5).Take(5).ToArray()), string.Concat(game.playerOneSequence));
            }

            game.gameTime = game.timeLimit + 0.01f;
            Press(game, game.inputSequence[dishes * 5]);
            Assert.Equal(position, game.currentPosInSequence[0]);
            run.AssertNoExceptions();
        }
    }

    private static void Press(GameManager_FoodRace game, char button)
    {
        game.ReceivedEatingInput(0, Buttons.IndexOf(button));
    }
}
