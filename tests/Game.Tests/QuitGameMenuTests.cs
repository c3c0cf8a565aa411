using Host;
using Xunit;

public class QuitGameMenuTests
{
    // The README's run: in Jumpman's round seat 0's Start opens the menu on Resume, which holds the game's time; stick
    // down selects Quit and A leaves: single-player, the game goes back to the menu, its round unconfirmed.
    [Fact]
    public void StartOpensTheMenuInAMinigameAndQuitReturnsToTheMenu()
    {
        using (var run = new HostRun(InputScript.Read(HostRun.RepoFile("host", "quit-menu.txt"))))
        {
            Assert.True(run.Until(() => HostRun.InScene("Jumpman"), 40f));
            var game = run.Started<GameManager_Jumpman>();
            Assert.True(run.Until(() => QuitGameMenu.on, 10f));
            Assert.True(QuitGameMenu.instance.panel.activeSelf && GameTimeManager.instance.paused);
            float time = game.gameTime;
            run.Until(() => false, 0.5f);
            Assert.Equal(time, game.gameTime);
            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene"), 5f));
            Assert.False(QuitGameMenu.on || GameTimeManager.instance.paused || QuitGameMenu.instance.panel.activeSelf);
            Assert.Empty(PlayerManager.scoreConfirmations);
            run.AssertNoExceptions();
        }
    }

    // A on Resume, B or Start closes the menu and the game runs on; for ten frames after, Start doesn't open it again.
    // Online (a room's scenes call Setup(true)) it opens without pausing.
    [Theory]
    [InlineData("A", false)]
    [InlineData("B", false)]
    [InlineData("Start", false)]
    [InlineData("Start", true)]
    public void TheMenuClosesOnResumeBOrStartAndPausesOnlyOffline(string close, bool online)
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_Jumpman>(1, "HBBB");
            QuitGameMenu.instance.Setup(online);
            Tap(run, "Start");
            Assert.True(QuitGameMenu.on);
            Assert.Equal(!online, GameTimeManager.instance.paused);
            Tap(run, close);
            Assert.False(QuitGameMenu.on || GameTimeManager.instance.paused);
            Tap(run, "Start");
            Assert.False(QuitGameMenu.on);
            Assert.True(HostRun.InScene("Jumpman"));
            run.AssertNoExceptions();
        }
    }

    // Pad 0 presses the button for two frames and lets it go for two.
    private static void Tap(HostRun run, string button)
    {
        Rewired.Player pad = Rewired.ReInput.players.GetPlayer(0);
        pad.SetButton(button, true);
        run.Until(() => false, 0.1f);
        pad.SetButton(button, false);
        run.Until(() => false, 0.1f);
    }
}
