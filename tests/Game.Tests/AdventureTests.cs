using System.IO;
using Host;
using UnityEngine;
using Xunit;

public class AdventureTests
{
    private static void CopyFolder(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
    }

    // From the start: the game setup picks Island cruise and seat 0 readies alone. On the island it walks over the gems,
    // the last of which spawns the gem trophy; it carries the trophy to the hall and drops it in the gem's slot, which
    // unlocks it in the profile with 1000 experience; the quit menu takes it back to the menu. A second run on that
    // profile starts with the gem trophy standing in the hall.
    [Fact]
    public void ATrophyPlacedInItsHallSlotStaysUnlockedForTheNextRun()
    {
        string script = InputScript.Read(HostRun.RepoFile("host", "adventure.txt"));
        string profile = Path.Combine(Path.GetTempPath(), "host-tests-" + System.Guid.NewGuid().ToString("N"));
        using (var run = new HostRun(script))
        {
            GameManager_Adventure game = run.Started<GameManager_Adventure>();
            Assert.False(StatsManager.instance.TrophyUnlock_Gem);
            Assert.Null(game.gemTrophy);
            Assert.Equal(0, SaveManager.instance.data.playerExp);

            Assert.True(run.Until(() => game.gemTrophy != null, 10f), "the gems were not all collected");
            Assert.True(run.Until(() => game.controllers[0].holdingObject == game.gemTrophy, 5f), "seat 0 did not pick the trophy up");
            Assert.True(run.Until(() => StatsManager.instance.TrophyUnlock_Gem, 10f), "the trophy was not placed");
            Assert.Equal(game.gemTrophyHallPos.transform.position, game.gemTrophy.transform.position);
            Assert.Equal(1000, SaveManager.instance.data.playerExp);
            Assert.Equal(1, PlayerPrefs.GetInt("Stat_TrophyUnlock_Gem", 0));
            Assert.False(StatsManager.instance.TrophyUnlock_Chicken);

            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene"), 10f), "the quit menu did not leave");
            run.AssertNoExceptions();
            CopyFolder(run.DataFolder, profile);
        }

        using (var run = new HostRun(script, dataFolder: profile))
        {
            GameManager_Adventure game = run.Started<GameManager_Adventure>();
            Assert.True(StatsManager.instance.TrophyUnlock_Gem);
            Assert.NotNull(game.gemTrophy);
            Assert.Equal(game.gemTrophyHallPos.transform.position, game.gemTrophy.transform.position);
            Assert.Null(game.chickenTrophy);
            Assert.Equal(1000, SaveManager.instance.data.playerExp);
            run.AssertNoExceptions();
        }
    }
}
