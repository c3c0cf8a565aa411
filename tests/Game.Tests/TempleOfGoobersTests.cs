using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;
using static WillysPizzaPartyTests;

public class TempleOfGoobersTests
{
    // From the start: the game setup's Board game mode, its board row moved on to Temple of Goobers (mapNum 0), the
    // fewest turns (10), seat 0 against three bots. The board hands out the starting 1000s with their sound, the intro's
    // dice order the seats, every round ends in one of the minigames, and after the last turn the ending names the
    // winner: most trophies with the bonus ones, then most money, then the lower seat; A returns to the menu.
    [Fact]
    public void AShortGameOfTheTemplePlaysFromTheLobbyToItsWinnerAndBackToTheMenu()
    {
        using (var run = new HostRun(InputScript.Read(HostRun.RepoFile("host", "boards", "templeofgoobers.txt"))))
        {
            EventLog log = EventLog.Start();
            var loads = new List<string>();
            UnityAction<Scene, LoadSceneMode> loaded = (scene, mode) => { if (mode == LoadSceneMode.Single) loads.Add(scene.name); };
            SceneManager.sceneLoaded += loaded;
            try
            {
                Assert.True(run.Until(() => GameManagerBase.instance is TempleOfGoobers b && b.winner != -1, 2400f), "no winner");
                var board = (TempleOfGoobers)GameManagerBase.instance;
                Assert.Equal(0, PlayerManager.instance.networkData.state.mapNum);
                Assert.Equal(10, PlayerManager.instance.networkData.state.boardNumTurns);
                Assert.Equal(11, GamesManager.instance.boardGameTurn);
                Assert.Equal(new[] { 1000, 1000, 1000, 1000 }, log.Of<BG_ScoreChange>().Take(4).Where(e => e.playSFX).Select(e => e.scoreDelta));

                List<string> minigames = loads.SkipWhile(n => n != "TempleOfGoobers").Where(n => n != "TempleOfGoobers").ToList();
                Assert.True(minigames.Count >= 10, minigames.Count + " minigames");
                Assert.All(minigames, n => Assert.Contains(GamesManager.instance.games, g => g.sceneName == n));
                Assert.Equal(minigames.Count + 2, loads.Count(n => n == "TempleOfGoobers"));
                for (int i = 0; i < 4; i++) Assert.InRange(log.Of<BG_DiceRoll>().Count(e => e.onlineIndex == i), 10, 11);

                List<int> trophies = Enumerable.Range(0, 4).Select(i => GamesManager.instance.boardGameTrophies[i] + board.bonusTrophies[i]).ToList();
                int winner = Enumerable.Range(0, 4).OrderByDescending(i => trophies[i]).ThenByDescending(i => board.GetPlayerBGScore(i)).First();
                Assert.Equal(winner, board.winner);

                Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene"), 60f));
            }
            finally
            {
                SceneManager.sceneLoaded -= loaded;
            }
            run.AssertNoExceptions();
        }
    }

    // Two humans with bots off (seats 2 and 3 empty) reach the last turn's end: the ending shows the two seats' scores
    // and bonus trophies, names the winner (seat 1's trophy beats seat 0's money), and plays through to the winner's turn.
    [Fact]
    public void TheEndingPlaysThroughWithTwoSeatsAndBotsOff()
    {
        using (var run = new HostRun(""))
        {
            TempleOfGoobers board = Load<TempleOfGoobers>(run, 1, () =>
            {
                Ordered();
                GamesManager.instance.boardGameTurn = 1;
                GamesManager.instance.numGamesPlayed = 1;
                GamesManager.instance.boardGameTrophies = new List<int> { 0, 1, 0, 0 };
                PlayerManager.scoreConfirmations[1] = new List<int> { 0, 0, 0, 0 };
                SetMoney(900, 500, 0, 0);
            }, 2);
            Assert.True(run.Until(() => board.winner != -1, 10f));
            Assert.True(board.boardGameOver);
            Assert.Equal(1, board.winner);
            Assert.True(run.Until(() => BG_CutsceneManager.instance.activeElement?.id == "End_4", 15f), "the ending stopped at "
                + BG_CutsceneManager.instance.activeElement?.id);
            run.AssertNoExceptions();
        }
    }

    // Seat 0 uses the double die (B) at its turn; each jump into the die rolls 2 to 20 one time in four, else 10 to 20,
    // so only about a tenth of the rolls (1/4 of 8/19) come under 10, where the first board's 2 to 20 gives 8 in 19.
    [Fact]
    public void TheDoubleDieRollsTenToTwentyThreeTimesInFour()
    {
        using (var run = new HostRun(""))
        {
            TempleOfGoobers board = Load<TempleOfGoobers>(run, 10, () =>
            {
                Ordered();
                GamesManager.instance.boardGameHasItem[0] = 0;
            });
            Assert.True(run.Until(() => board.state == BoardGameState.PLAYER_TURN && board.turnDice[0] != null, 10f));
            Rewired.Player pad = Rewired.ReInput.players.GetPlayer(0);
            pad.SetButton("B", true);
            run.Until(() => false, 0.1f);
            pad.SetButton("B", false);
            Assert.Equal(0, board.usingItem[0]);

            // The goober's jump meeting the die, as the engine reports it (its constructor is the engine's own).
            GameObject goober = board.controllers[0];
            var hit = (Collision)System.Activator.CreateInstance(typeof(Collision), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { goober.GetComponentInChildren<Collider>(), goober.GetComponent<Rigidbody>(), new ContactPoint[0] }, null);
            EventLog log = EventLog.Start();
            // A seat sends one roll a turn: each jump here is a turn's.
            for (int i = 0; i < 400; i++)
            {
                board.sentDiceRoll[0] = false;
                board.ProcessCollisionEnter(board.turnDice[0], hit, "DiceTurn");
            }
            run.Until(() => false, 0.1f);
            List<int> rolls = log.Of<BG_DiceRoll>().Select(e => e.roll).ToList();
            Assert.Equal(400, rolls.Count);
            Assert.All(rolls, r => Assert.InRange(r, 2, 20));
            Assert.InRange(rolls.Count(r => r < 10), 20, 70);
            run.AssertNoExceptions();
        }
    }

    // Seat 1's pizza bought here reaches the board (the seller's stock moves to the other seller), and a trophy, bought
    // or given for the pizza, leaves the pizza carried: this board never takes it back.
    [Theory]
    [InlineData(DialogType.BUY_PIZZA, false, 3000)]
    [InlineData(DialogType.BUY_TROPHY, true, 3000)]
    [InlineData(DialogType.WILLY_PIZZA, true, 0)]
    public void APizzaIsBoughtAndATrophyLeavesItCarried(DialogType type, bool carried, int paid)
    {
        using (var run = new HostRun(""))
        {
            TempleOfGoobers board = Load<TempleOfGoobers>(run, 10, Ordered);
            GamesManager games = GamesManager.instance;
            BG_Tile tile = board.allTiles.First(t => t.dialog != null && t.dialog.dType == type);
            SetMoney(0, 3000, 0, 0);
            if (carried)
            {
                games.boardGameHasObject[1] = true;
                board.SpawnPizza(1, true);
            }
            foreach (int t in board.pizzaTiles) games.boardGameTileItems[t] = 1;

            tile.dialog.Init(1, 0, tile.tileIndex);
            tile.dialog.selectionIndex = 1;
            tile.dialog.Process(1);
            run.Until(() => false, 0.2f);

            Assert.Equal(3000 - paid, board.GetPlayerBGScore(1));
            Assert.True(games.boardGameHasObject[1]);
            Assert.NotNull(board.pizzas[1]);
            Assert.Equal(carried ? 1 : 0, games.boardGameTrophies[1]);
            Assert.Equal(carried ? new[] { 1, 1 } : new[] { 0, 2 }, board.pizzaTiles.Select(t => games.boardGameTileItems[t]));
            run.AssertNoExceptions();
        }
    }

    // The board's handlers check the seat (and a pizza's tiles) an event names before they use it: a seat out of range,
    // or a pizza sold from a tile that sells none, changes nothing and throws nothing.
    [Fact]
    public void EventsNamingNoSeatOrNoPizzaTileChangeNothing()
    {
        using (var run = new HostRun(""))
        {
            TempleOfGoobers board = Load<TempleOfGoobers>(run, 10, Ordered);
            Assert.True(run.Until(() => board.state == BoardGameState.PLAYER_TURN, 10f));
            GamesManager games = GamesManager.instance;
            SetMoney(1000, 1000, 1000, 1000);
            foreach (int seat in new[] { -1, 4 })
            {
                BG_DiceRoll roll = BG_DiceRoll.Create();
                roll.onlineIndex = seat;
                roll.roll = 5;
                roll.Send();
                BG_IntroDone intro = BG_IntroDone.Create();
                intro.onlineIndex = seat;
                intro.Send();
                BG_EndTurn end = BG_EndTurn.Create();
                end.onlineIndex = seat;
                end.Send();
                BG_UseItem use = BG_UseItem.Create();
                use.onlineIndex = seat;
                use.Send();
                BG_BuyItem buy = BG_BuyItem.Create();
                buy.onlineIndex = seat;
                buy.itemCost = 500;
                buy.Send();
                BG_BuyPizza pizza = BG_BuyPizza.Create();
                pizza.onlineIndex = seat;
                pizza.tileIndex = board.pizzaTiles[0];
                pizza.nextTileIndex = board.pizzaTiles[1];
                pizza.Send();
            }
            BG_BuyPizza elsewhere = BG_BuyPizza.Create();
            elsewhere.onlineIndex = 1;
            elsewhere.tileIndex = 0;
            elsewhere.nextTileIndex = board.pizzaTiles[1];
            elsewhere.Send();
            run.Until(() => false, 0.2f);

            Assert.Equal(BoardGameState.PLAYER_TURN, board.state);
            Assert.Equal(new[] { -1, -1, -1, -1 }, board.diceRolls);
            Assert.Equal(new[] { 1000, 1000, 1000, 1000 }, Money());
            Assert.DoesNotContain(true, games.boardGameHasObject);
            Assert.Equal(new[] { 0, 0 }, board.pizzaTiles.Select(t => games.boardGameTileItems[t]));
            run.AssertNoExceptions();
        }
    }
}
