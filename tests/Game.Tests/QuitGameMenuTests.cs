using Host;
using Xunit;

public class QuitGameMenuTests
{
    // The README's run: in Jumpman's round the keyboard's Start (Tab) opens the menu on Resume, which holds the game's
    // time; stick down selects Quit and A leaves: single-player, the game goes back to the menu, its round unconfirmed.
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
    [Theory]
    [InlineData("A")]
    [InlineData("B")]
    [InlineData("Start")]
    public void TheMenuClosesOnResumeBOrStart(string close)
    {
        using (var run = new HostRun(""))
        {
            var game = run.Round<GameManager_Jumpman>(1, "HBBB");
            run.Press("Start", seconds: 0.1f);
            Assert.True(QuitGameMenu.on && GameTimeManager.instance.paused);
            run.Press(close, seconds: 0.1f);
            Assert.False(QuitGameMenu.on || GameTimeManager.instance.paused);
            run.Press("Start", seconds: 0.1f);
            Assert.False(QuitGameMenu.on);
            Assert.True(HostRun.InScene("Jumpman"));
            run.AssertNoExceptions();
        }
    }

    // In the lobby seat 0 (on the keyboard) opens its name with A, types and ends it with Return: the menu stays shut
    // and the seat goes on to its colour row.
    [Fact]
    public void ReturnEndingANameLeavesTheMenuClosed()
    {
        using (var run = new HostRun("6.0 0 A\n+1.0 0 A\n+0.5 0 A\n+0.3 type Jill\n+0.3 key Return\n+0.5 0 Left_Stick_Y -1\n+0.1 0 Left_Stick_Y 0"))
        {
            Assert.True(run.Until(() => GameHost.Now > 8.3f, 20f));
            PlayerSetupUI seat = ((CharacterSetupGame)GameManagerBase.instance).uis[0];
            Assert.False(seat.playerName.isActive || QuitGameMenu.on);
            Assert.EndsWith("Jill", seat.playerName.GetRawString());
            Assert.True(run.Until(() => !seat.playerName.isOver, 1f), "the seat stayed on its name");
            run.AssertNoExceptions();
        }
    }
}
