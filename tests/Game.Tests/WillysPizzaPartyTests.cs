using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

public class WillysPizzaPartyTests
{
    // From the start: the game setup's Board game mode, Willy's Pizza Party with its fewest turns (10), seat 0 against
    // three bots. The intro's dice order the seats, every round ends in one of the minigames and pays its result, and
    // after the last turn the ending names the winner: most trophies with the bonus ones, then most money, then the
    // lower seat. Seat 0 rolls its die each turn and walks the loop; its A returns to the menu.
    [Fact]
    public void AShortBoardGamePlaysFromTheLobbyToItsWinnerAndBackToTheMenu()
    {
        using (var run = new HostRun(InputScript.Read(HostRun.RepoFile("host", "boards", "willyspizzaparty.txt"))))
        {
            EventLog log = EventLog.Start();
            var loads = new List<string>();
            UnityAction<Scene, LoadSceneMode> loaded = (scene, mode) => { if (mode == LoadSceneMode.Single) loads.Add(scene.name); };
            SceneManager.sceneLoaded += loaded;
            try
            {
                Assert.True(run.Until(() => GameManagerBase.instance is WillysPizzaParty b && b.winner != -1, 2400f), "no winner");
                var board = (WillysPizzaParty)GameManagerBase.instance;
                Assert.Equal(10, PlayerManager.instance.networkData.state.boardNumTurns);
                Assert.Equal(new[] { false, true, true, true }, PlayerManager.instance.players.Select(p => p.isAI));
                Assert.Equal(11, GamesManager.instance.boardGameTurn);

                // Every round's minigame is one of the games' scenes, and the board comes back after it.
                List<string> minigames = loads.SkipWhile(n => n != "WillysPizzaParty").Where(n => n != "WillysPizzaParty").ToList();
                Assert.True(minigames.Count >= 10, minigames.Count + " minigames");
                Assert.All(minigames, n => Assert.Contains(GamesManager.instance.games, g => g.sceneName == n));
                Assert.Equal(minigames.Count, PlayerManager.scoreConfirmations.Count);
                Assert.Equal(minigames.Count + 2, loads.Count(n => n == "WillysPizzaParty"));

                // Every seat rolled the intro's die and a die each turn (at most one a turn), and seat 0 walked.
                for (int i = 0; i < 4; i++) Assert.InRange(log.Of<BG_DiceRoll>().Count(e => e.onlineIndex == i), 10, 11);
                Assert.True(GamesManager.instance.bgsTilesMoved[0] >= 10);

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

    // From the lobby, the setup's own board mode rules (CharacterSetupGame.UpdateGameRules) for the board T of `turns`
    // turns, seat 0 a human and three bots (or, with fewer `seats`, that many humans, bots off and the other seats
    // empty); then `setup` on what the board keeps between its loads, and the load.
    internal static T Load<T>(HostRun run, int turns, Action setup, int seats = 4) where T : GameManagerBase
    {
        Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
        INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
        state.gameMode = GamesManager.GAMEMODE_BOARDGAME;
        state.mapNum = GamesManager.instance.boards.FindIndex(b => b.sceneName == typeof(T).Name);
        state.boardNumTurns = turns;
        state.bots = seats == 4 ? 2 : 0;
        state.totalPlayers = seats == 4 ? 1 : seats;
        for (int i = 0; i < 4; i++)
        {
            PlayerManager.instance.players[i].isAI = seats == 4 && i > 0;
            PlayerManager.instance.players[i].isEnabled = i < seats;
        }
        ((CharacterSetupGame)GameManagerBase.instance).UpdateGameRules();
        setup();
        GamesManager.instance.LoadBoardGame();
        Assert.True(run.Until(() => GameManagerBase.instance is T && GameManagerBase.instance.gameStarted, 20f));
        return (T)GameManagerBase.instance;
    }

    // A later load of the board: the intro is over and the seats take their turns in seat order.
    internal static void Ordered()
    {
        GamesManager.instance.boardGameFirstLoad = false;
        GamesManager.instance.boardGameTurnOrder = new List<int> { 0, 1, 2, 3 };
    }

    internal static void SetMoney(params int[] money)
    {
        PlayerManager.bg_scoreChanges = Enumerable.Range(0, 4).ToDictionary(i => i, i => new List<int> { money[i] });
    }

    internal static int[] Money()
    {
        return Enumerable.Range(0, 4).Select(i => GameManagerBase.instance.GetPlayerBGScore(i)).ToArray();
    }

    // The first load: everyone gets 1000, the intro's rolls order the seats from 10 down (a tie keeps the lower seat
    // first), and the board reloads for turn 1, the first seat in the order to roll.
    [Theory]
    [InlineData(new[] { 3, 7, 7, 1 }, new[] { 1, 2, 0, 3 })]
    [InlineData(new[] { 10, 2, 10, 10 }, new[] { 0, 2, 3, 1 })]
    public void TheIntroRollsOrderTheSeats(int[] rolls, int[] order)
    {
        using (var run = new HostRun(""))
        {
            WillysPizzaParty board = Load<WillysPizzaParty>(run, 10, () => { });
            for (int i = 0; i < 4; i++) board.SendDiceRollEvent(i, rolls[i]);
            Assert.True(run.Until(() => GamesManager.instance.boardGameTurnOrder.Count == 4, 20f));
            Assert.Equal(order, GamesManager.instance.boardGameTurnOrder);
            Assert.Equal(new[] { 1000, 1000, 1000, 1000 }, Money());

            Assert.True(run.Until(() => GameManagerBase.instance != board && GameManagerBase.instance is WillysPizzaParty next
                && next.turnDice[order[0]] != null, 30f));
            Assert.Equal(1, GamesManager.instance.boardGameTurn);
            Assert.Equal(0, WillysPizzaParty.currentBoardPlayerTurn);
            run.AssertNoExceptions();
        }
    }

    // A dialog shows its refusal page and takes nothing, or sells: a pizza (3000; the seller's stock moves to the other
    // pizza seller), a trophy (3000), Willy's trophy for a carried pizza, the shop's first item for its price (the item
    // the turn's and tile's seed picks; one held at most). `held` is a pizza carried, or at the shop an item held.
    [Theory]
    [InlineData(DialogType.BUY_PIZZA, 2999, false, true, 2, 0)]
    [InlineData(DialogType.BUY_PIZZA, 3000, true, true, 3, 0)]
    [InlineData(DialogType.BUY_PIZZA, 3000, false, false, 5, 0)]
    [InlineData(DialogType.BUY_PIZZA, 3000, false, true, 1, 3000)]
    [InlineData(DialogType.BUY_TROPHY, 2999, false, true, 2, 0)]
    [InlineData(DialogType.BUY_TROPHY, 3000, false, true, 1, 3000)]
    [InlineData(DialogType.WILLY_PIZZA, 0, false, true, 1, 0)]
    [InlineData(DialogType.WILLY_PIZZA, 0, true, true, 0, 0)]
    [InlineData(DialogType.SHOP, 5000, true, true, 0, 0)]
    [InlineData(DialogType.SHOP, 5000, false, true, 0, -1)]
    public void ADialogRefusesOrSells(DialogType type, int money, bool held, bool stocked, int page, int paid)
    {
        using (var run = new HostRun(""))
        {
            WillysPizzaParty board = Load<WillysPizzaParty>(run, 10, Ordered);
            GamesManager games = GamesManager.instance;
            BG_Tile tile = board.allTiles.First(t => t.dialog != null && t.dialog.dType == type);
            int other = board.pizzaTiles.First(t => t != tile.tileIndex);
            SetMoney(0, money, 0, 0);
            if (held && type == DialogType.SHOP) games.boardGameHasItem[1] = 4;
            else if (held)
            {
                games.boardGameHasObject[1] = true;
                board.SpawnPizza(1, true);
            }
            // A pizza a seller, as the first load stocks them (this one sold out unless `stocked`).
            foreach (int t in board.pizzaTiles) games.boardGameTileItems[t] = t != tile.tileIndex || stocked ? 1 : 0;
            int stock = games.boardGameTileItems.GetValueOrDefault(tile.tileIndex), otherStock = games.boardGameTileItems[other];
            int item = games.boardGameHasItem[1];
            if (paid < 0)
            {
                // The shop's slots are the bands of fifths the seed of the turn and the tile draws, after its first draw.
                var seed = new Random(games.boardGameTurn * tile.tileIndex);
                seed.NextDouble();
                item = (int)(seed.NextDouble() / 0.2);
                paid = board.itemDatabase[item].cost;
            }

            TileDialog dialog = tile.dialog;
            dialog.Init(1, 0, tile.tileIndex);
            dialog.selectionIndex = type == DialogType.SHOP ? 0 : 1;
            dialog.Process(1);
            run.Until(() => false, 0.2f);

            Assert.True(dialog.text[page].gameObject.activeSelf);
            Assert.Equal(1, dialog.text.Count(t => t.gameObject.activeSelf));
            Assert.Equal(money - paid, board.GetPlayerBGScore(1));
            Assert.Equal(item, games.boardGameHasItem[1]);
            bool trophy = type == DialogType.BUY_TROPHY && paid > 0 || type == DialogType.WILLY_PIZZA && held;
            Assert.Equal(trophy ? 1 : 0, games.boardGameTrophies[1]);
            Assert.Equal(trophy ? 1 : 0, PlayerManager.instance.networkData.state.boardPlayerTrophies[1]);
            Assert.Equal(type == DialogType.BUY_PIZZA && (held || paid > 0), games.boardGameHasObject[1]);
            Assert.Equal(games.boardGameHasObject[1], board.pizzas[1] != null);
            Assert.Equal(paid > 0 && type == DialogType.BUY_PIZZA ? stock - 1 : stock, games.boardGameTileItems.GetValueOrDefault(tile.tileIndex));
            Assert.Equal(paid > 0 && type == DialogType.BUY_PIZZA ? otherStock + 1 : otherStock, games.boardGameTileItems[other]);
            run.AssertNoExceptions();
        }
    }

    // Seat 0 holds an item at its turn, on a plain tile, and uses it (B) before it rolls: the double die rolls 2 to 20
    // and the half die 1 to 3 (jumping into it); the bomb is left on the tile in seat 0's name, and whoever else ends a
    // turn there pays it up to 500; the battle tile makes the tile a landing-only battle; fire steals up to 2500 from a
    // goober it meets, once a turn, and both sides of the steal play their sound.
    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    public void AnItemTakesEffect(int item)
    {
        using (var run = new HostRun(""))
        {
            WillysPizzaParty board = Load<WillysPizzaParty>(run, 10, () =>
            {
                Ordered();
                GamesManager.instance.boardGameLastTileIndex = new List<int> { 1, 1, 12, 12 };
                GamesManager.instance.boardGameHasItem[0] = item;
            });
            Assert.True(run.Until(() => board.state == BoardGameState.PLAYER_TURN && board.turnDice[0] != null, 10f));
            EventLog log = EventLog.Start();
            Assert.Same(board.itemDatabase[item].icon, board.playerIcons[0].itemIcon.texture);
            SetMoney(1000, 0, 3000, 0);
            Rewired.Player pad = Rewired.ReInput.players.GetPlayer(0);
            pad.SetButton("B", true);
            run.Until(() => false, 0.1f);
            pad.SetButton("B", false);
            Assert.Equal(-1, GamesManager.instance.boardGameHasItem[0]);
            Assert.False(board.playerIcons[0].itemIcon.gameObject.activeSelf);
            BG_Tile tile = board.allTiles[1];

            if (item <= 1)
            {
                Assert.Same(item == 0 ? board.doubleDiceMat : board.halfDiceMat, board.turnDice[0].GetComponent<UnityEngine.Renderer>().sharedMaterial);
                pad.SetButton("A", true);
                Assert.True(run.Until(() => board.diceRolls[0] != -1, 3f), "the jump missed the die");
                Assert.InRange(board.diceRolls[0], item == 0 ? 2 : 1, item == 0 ? 20 : 3);
            }
            else if (item == 2)
            {
                Assert.True(tile.hasTrap);
                Assert.Equal(0, GamesManager.instance.boardGameTrapData[1].owner);
                SetMoney(1000, 320, 3000, 0);
                tile.EndTurn(1);
                run.Until(() => false, 0.2f);
                Assert.Equal(new[] { 1320, 0, 3000, 0 }, Money());
            }
            else if (item == 3)
            {
                Assert.Equal((int)TileType.BATTLE, GamesManager.instance.boardGameTileChanges[1]);
                Assert.Equal(DialogType.BATTLE_GAME, tile.dialog.dType);
                Assert.True(tile.hasToLandOnSpace);
                Assert.Equal(0, tile.scoreModOnDone);
            }
            else
            {
                Assert.Equal(4, board.usingItemThisTurn[0]);
                board.OnHit(0, 2);
                board.OnHit(0, 2);
                run.Until(() => false, 0.2f);
                Assert.Equal(new[] { 3500, 0, 500, 0 }, Money());
                // Both sides of the steal ring.
                Assert.Equal(new[] { 2500, -2500 }, log.Of<BG_ScoreChange>().Where(e => e.playSFX).Select(e => e.scoreDelta));
            }
            if (item == 2 || item == 3)
            {
                // The board keeps the trap or the new tile across its reload.
                GamesManager.instance.LoadBoardGame();
                Assert.True(run.Until(() => GameManagerBase.instance != board && GameManagerBase.instance is WillysPizzaParty, 10f));
                run.Until(() => false, 0.1f);
                tile = ((WillysPizzaParty)GameManagerBase.instance).allTiles[1];
                Assert.Equal(item == 2, tile.hasTrap);
                Assert.Equal(item == 3, tile.dialog != null && tile.dialog.dType == DialogType.BATTLE_GAME);
            }
            run.AssertNoExceptions();
        }
    }

    // Back from a minigame, the board pays its confirmed scores: by place (ties share one), the score times 1, 0.5,
    // 0.25 or 0; after a battle, the pot split by weights 4, 2, 1 and 0 of the places, the board turn not counted. Seat 0
    // gains its payout as experience.
    [Theory]
    [InlineData(false, 0, new[] { 800, 400, 400, 0 }, new[] { 800, 200, 200, 0 })]
    [InlineData(true, 6000, new[] { 100, 300, 200, 0 }, new[] { 857, 3428, 1714, 0 })]
    [InlineData(true, 1000, new[] { 300, 300, 0, 0 }, new[] { 400, 400, 100, 100 })]
    public void TheBoardPaysTheMinigame(bool battle, int pot, int[] scores, int[] payout)
    {
        using (var run = new HostRun(""))
        {
            int exp = 0;
            WillysPizzaParty board = Load<WillysPizzaParty>(run, 10, () =>
            {
                Ordered();
                exp = SaveManager.instance.data.playerExp;
                GamesManager.instance.boardGameTurn = 1;
                GamesManager.instance.numGamesPlayed = 1;
                GamesManager.instance.boardGamePlayingBattleGame = battle;
                GamesManager.instance.boardGameBattleGamePot = pot;
                PlayerManager.scoreConfirmations[1] = scores.ToList();
                SetMoney(100, 100, 100, 100);
            });
            Assert.Equal(payout.Select(p => 100 + p), Money());
            Assert.Equal(battle ? 1 : 2, GamesManager.instance.boardGameTurn);
            Assert.Equal(payout[0], SaveManager.instance.data.playerExp - exp);
            Assert.Equal(payout[3].ToString(), board.gameScoresUI[3].playerScoreTotal.text);
            // The seats' panels count up to the new money.
            Assert.True(run.Until(() => board.playerIcons[1].playerPoints.text == (100 + payout[1]).ToString(), 3f));
            run.AssertNoExceptions();
        }
    }

    // After the last turn the bonus trophies join the trophies bought and delivered: most trophies win, then most money,
    // then the lower seat. In the first case seat 3 leads every bonus category (and wins the last minigame), so it gets
    // all three bonus trophies. In the last, two humans play with bots off (seats 2 and 3 empty). The ending then plays
    // through its scores and bonus trophies to the winner's turn.
    [Theory]
    [InlineData(new[] { 0, 2, 0, 0 }, 9, new[] { 0, 0, 0, 100 }, new[] { 0, 500, 900, 0 }, 3, 4)]
    [InlineData(new[] { 0, 1, 1, 0 }, 0, new[] { 0, 0, 0, 0 }, new[] { 0, 500, 900, 0 }, 2, 4)]
    [InlineData(new[] { 0, 1, 1, 0 }, 0, new[] { 0, 0, 0, 0 }, new[] { 0, 900, 900, 0 }, 1, 4)]
    [InlineData(new[] { 0, 1, 0, 0 }, 0, new[] { 0, 0, 0, 0 }, new[] { 900, 500, 0, 0 }, 1, 2)]
    public void TheWinnerHasTheMostTrophiesWithTheBonusOnesThenMoney(int[] trophies, int seat3Stats, int[] lastGame, int[] money, int winner, int seats)
    {
        using (var run = new HostRun(""))
        {
            WillysPizzaParty board = Load<WillysPizzaParty>(run, 1, () =>
            {
                Ordered();
                GamesManager games = GamesManager.instance;
                games.boardGameTurn = 1;
                games.numGamesPlayed = 1;
                games.boardGameTrophies = trophies.ToList();
                foreach (List<int> stat in new[] { games.bgsBoardLaps, games.bgsTilesMoved, games.bgsGamesWon, games.bgsMinigamePoints,
                    games.bgsItemsBought, games.bgsCoinsStolen, games.bgsTimesHit, games.bgsTimesPunched })
                    stat[3] = seat3Stats;
                PlayerManager.scoreConfirmations[1] = lastGame.ToList();
                SetMoney(money);
            }, seats);
            Assert.True(run.Until(() => board.winner != -1, 10f));
            Assert.True(board.boardGameOver);
            Assert.Equal(winner, board.winner);
            if (seat3Stats > 0) Assert.Equal(new[] { 0, 0, 0, 3 }, board.bonusTrophies);
            Assert.True(run.Until(() => BG_CutsceneManager.instance.activeElement?.id == "End_4", 15f), "the ending stopped at "
                + BG_CutsceneManager.instance.activeElement?.id);
            run.AssertNoExceptions();
        }
    }
}
