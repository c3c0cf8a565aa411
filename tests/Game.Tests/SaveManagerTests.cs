using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveManagerTests : System.IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "save-tests-" + System.Guid.NewGuid().ToString("N"));

    public SaveManagerTests()
    {
        PlayerLoop.Reset();
        Application.dataPath = folder;
        var players = new GameObject("PlayerManager").AddComponent<PlayerManager>();
        for (int i = 0; i < 4; i++) players.costumes.Add(new Costume { name = "Hat " + i });
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    // A fresh profile object as the boot scene holds it; its Start loads the file on the first frame.
    private static SaveManager LoadProfile()
    {
        var go = new GameObject("SaveManager");
        go.SetActive(false);
        var save = go.AddComponent<SaveManager>();
        save.saveFileName = "profile";
        go.SetActive(true);
        PlayerLoop.RunFrame(0.02f);
        return save;
    }

    [Fact]
    public void ProfileIsCreatedOnceAndKeepsHatsAndBoxesAcrossLoads()
    {
        SaveManager first = LoadProfile();
        Assert.True(File.Exists(Path.Combine(folder, "profile.json")));
        Assert.Equal(10, first.data.unopenedBoxes);
        Assert.Equal(0, first.data.progressionSystemFreeBoxes);
        Assert.False(first.data.firstTimeLoad);
        // The default string "10" is shorter than the four costumes: the rest stay locked.
        Assert.Equal(new List<bool> { true, false, false, false }, first.unlockedHats);

        first.unlockedHats[2] = true;
        first.unlockedHats[0] = false;
        first.Save();
        Assert.Equal("1010", first.data.unlockedHats);

        SaveManager second = LoadProfile();
        Assert.Equal(new List<bool> { true, false, true, false }, second.unlockedHats);
        // The free boxes were moved once; a second load grants none.
        Assert.Equal(10, second.data.unopenedBoxes);
    }
}
