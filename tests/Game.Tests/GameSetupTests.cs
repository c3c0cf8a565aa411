using System;
using System.IO;
using Host;
using UnityEngine.SceneManagement;
using Xunit;

public class GameSetupTests
{
    // The README's script: seat 0 joins; pad 1 picks pick-your-games, 3000 points, medium bots, no drinking game and
    // only Goober Grab in the game list; seat 0 readies.
    [Fact]
    public void PickYourGamesWithOnlyGooberGrabStartsItAgainstBots()
    {
        using (var run = new HostRun(InputScript.Read(HostRun.RepoFile("host", "local-match.txt"))))
        {
            Assert.True(run.Until(() => GameSelectPopup.instance != null && GameSelectPopup.instance.gameObject.activeSelf, 40f));
            INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
            CharacterSetupGame lobby = (CharacterSetupGame)GameManagerBase.instance;
            Assert.Equal(GamesManager.GAMEMODE_ADVENTURE, state.gameMode);
            Assert.Equal(0, state.numRounds);
            Assert.Equal(2, state.bots);
            Assert.Equal(0, state.drinkingGame);
            Assert.False(lobby.gameSetup.visible);

            Assert.True(run.Until(() => GamesManager.instance.NumGamesEnabled() == 0, 10f));
            Assert.True(run.Until(() => GamesManager.instance.NumGamesEnabled() == 1, 10f));
            Assert.True(GamesManager.instance.games[0].enabled);
            Assert.True(run.Until(() => !GameSelectPopup.instance.gameObject.activeSelf, 10f));
            run.Until(() => false, 0.2f);
            Assert.Equal(0, state.nextGame);
            Assert.Equal(3000, GamesManager.instance.scoreNeeded);
            Assert.True(lobby.gameRulesCanvas.rulesVisible);
            Assert.Equal("GooberGrab Rules(Clone)", lobby.gameRulesCanvas.container.transform.GetChild(0).name);

            Assert.True(run.Until(() => lobby.everyoneReady, 10f));
            run.AssertNoExceptions();
            Assert.True(run.Until(() => SceneManager.GetActiveScene().name == "GooberGrab", 10f));
            for (int i = 1; i < 4; i++)
            {
                PlayerData bot = PlayerManager.instance.players[i];
                Assert.True(bot.isAI && bot.isEnabled, "seat " + i);
                Assert.InRange(bot.aiDifficulty, 0.35f, 0.65f);
            }
            Assert.False(PlayerManager.instance.players[0].isAI);
        }
    }

    // The modes that aren't minigames: each loads its own scene and the rules panel shows its rules. Presses on the
    // mode row from Arcade: +1 Party (the gauntlet, never with bots), -2 Island cruise (the adventure), -1 Board game
    // (board 1 by default).
    [Theory]
    [InlineData(1, 1, "Gauntlet", "Gauntlet Rules(Clone)")]
    [InlineData(-2, 3, "Adventure", "Adventure Rules(Clone)")]
    [InlineData(-1, 4, "WillysPizzaParty", "WillysPizzaParty Rules(Clone)")]
    public void EachOtherModeLoadsItsScene(int presses, int mode, string scene, string rules)
    {
        LobbyInput input = new LobbyInput()
            .Tap(0, "A")
            .Tap(0, "A", 1f)                    // seat 0 joins
            .Stick(0, "Left_Stick_Y", -1)       // and waits on its colour row, where A does nothing
            .Hold(1, "X", 0.7f);                // pad 1 opens the game setup
        for (int i = 0; i < Math.Abs(presses); i++) input.Stick(1, "Left_Stick_X", Math.Sign(presses));
        for (int i = 0; i < 4; i++) input.Stick(1, "Left_Stick_Y", -1);
        input.Tap(0, "A");                      // accept (pad 1's A would also join seat 1)
        for (int i = 0; i < 4; i++) input.Stick(0, "Left_Stick_Y", -1);
        input.Tap(0, "A");                      // seat 0 ready

        using (var run = new HostRun(input.ToString()))
        {
            Assert.True(run.Until(() => TransitionManager.instance.transitionController != null && GameHost.Now > input.Time, 40f));
            INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
            CharacterSetupGame lobby = (CharacterSetupGame)GameManagerBase.instance;
            Assert.Equal(mode, state.gameMode);
            Assert.Equal(scene, TransitionManager.instance.transitionController.sceneToLoad);
            Assert.Equal(rules, lobby.gameRulesCanvas.container.transform.GetChild(0).name);
            if (mode == GamesManager.GAMEMODE_PARTY)
            {
                Assert.Equal(0, state.bots);
                for (int i = 1; i < 4; i++) Assert.False(PlayerManager.instance.players[i].isEnabled);
            }
            run.AssertNoExceptions();
        }
    }

    [Fact]
    public void TheGameListWontApplyWithEveryGameOff()
    {
        LobbyInput input = new LobbyInput()
            .Tap(0, "A")
            .Hold(1, "X", 0.7f)
            .Stick(1, "Left_Stick_X", 1)
            .Stick(1, "Left_Stick_X", 1);       // Pick your games
        for (int i = 0; i < 4; i++) input.Stick(1, "Left_Stick_Y", -1);
        input.Tap(1, "A")                       // the game list
            .Stick(1, "Left_Stick_Y", 1)
            .Tap(1, "A", 0.5f)                  // all on
            .Tap(1, "A", 0.5f)                  // all off
            .Stick(1, "Left_Stick_Y", -1)       // Apply
            .Tap(1, "A");                       // refused

        using (var run = new HostRun(input.ToString()))
        {
            Assert.True(run.Until(() => GameHost.Now > input.Time + 0.5f, 40f));
            CharacterSetupGame lobby = (CharacterSetupGame)GameManagerBase.instance;
            Assert.Equal(0, GamesManager.instance.NumGamesEnabled());
            Assert.True(GameSelectPopup.instance.gameObject.activeSelf);
            Assert.True(lobby.gameSetup.showingGameSelection);
            run.AssertNoExceptions();
        }
    }
}
