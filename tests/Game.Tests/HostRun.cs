using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Boots the game through the host with its own data folder and an input script, as `dotnet run --project host` does,
/// and collects the exceptions the game logs.
/// </summary>
internal sealed class HostRun : IDisposable
{
    public readonly string DataFolder;
    private readonly List<string> exceptions = new List<string>();

    // joysticks: gamepads connected at boot; dataFolder: where an earlier run left its saves (else a new folder).
    public HostRun(string inputScript = "", string scene = null, string steamLanguage = null, int joysticks = 0, string dataFolder = null)
        : this(new HostOptions { InputScript = inputScript, Scene = scene, SteamLanguage = steamLanguage, Joysticks = joysticks }, dataFolder)
    {
    }

    // Boots with the given options (an online instance's port, room list and Steam name).
    public HostRun(HostOptions options, string dataFolder = null)
    {
        DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "host-tests-" + Guid.NewGuid().ToString("N"));
        // Unity's random numbers from one seed, so a run's bots and hazards play the same way each time.
        UnityEngine.Random.InitState(1);
        PlayerManager.scoreConfirmations.Clear();
        options.DataFolder = DataFolder;
        options.Verbose = false;
        options.FrameTime = 0.05f;
        GameHost.Boot(options);
        Application.logMessageReceived += OnLog;
    }

    // Starts a game's input script under host/games, which picks that game alone in the lobby.
    public static HostRun Game(string script)
    {
        return new HostRun(InputScript.Read(RepoFile("host", "games", script)));
    }

    // Starts a scene that no menu loads, as the host's --scene option does, with an input script under
    // host/scene-scripts (or none): seat 0 a human, the other seats bots.
    public static HostRun Scene(string scene, string script = null)
    {
        return new HostRun(script == null ? "" : InputScript.Read(RepoFile("host", "scene-scripts", script)), scene);
    }

    // Runs until the scene's manager T has started its round, and returns it.
    public T Started<T>() where T : GameManagerBase
    {
        Assert.True(Until(() => GameManagerBase.instance != null && GameManagerBase.instance is T && GameManagerBase.instance.gameStarted, 30f), typeof(T).Name + " did not start");
        return (T)GameManagerBase.instance;
    }

    // Runs until the scene has loaded and its round has confirmed its scores (the first round of the match).
    public List<int> UntilConfirmed(string scene)
    {
        Assert.True(Until(() => InScene(scene), 60f), scene + " did not load");
        Assert.True(Until(() => PlayerManager.scoreConfirmations.ContainsKey(0), 150f), scene + " confirmed no scores");
        return PlayerManager.scoreConfirmations[0];
    }

    // From the lobby, loads minigame `game` (its place in GamesManager.games) with the seats given one a letter: 'H' a
    // human, 'B' a bot on Medium, '-' empty; returns its manager once the round has started.
    public T Round<T>(int game, string seats) where T : GameManagerBase
    {
        Assert.True(Until(() => InScene("CharacterSetupScene") && !TransitionManager.instance.isLoadingLevel, 30f));
        INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
        state.gameMode = GamesManager.GAMEMODE_ADVENTURE;
        state.bots = 2;
        state.totalPlayers = seats.Split('H').Length - 1;
        for (int i = 0; i < 4; i++)
        {
            PlayerManager.instance.players[i].isAI = seats[i] == 'B';
            PlayerManager.instance.players[i].isEnabled = seats[i] != '-';
        }
        state.nextGame = game;
        GamesManager.instance.LoadNextGame();
        Assert.True(Until(() => GameManagerBase.instance is T && GameManagerBase.instance.gameStarted, 20f));
        return (T)GameManagerBase.instance;
    }

    // Runs until the round's scores are confirmed and returns them, noting for each seat the last game time it stood
    // (neither dead nor down) in standing, and in down the time it went down after that.
    public List<int> UntilConfirmedNotingDowns(List<NetworkedGooberController> controllers, float[] standing, float[] down)
    {
        Assert.True(Until(() =>
        {
            for (int i = 0; i < 4; i++)
            {
                NetworkedGooberController c = controllers[i];
                if (c != null && !c.dead && !c.ragdolling) standing[i] = GameManagerBase.instance.gameTime;
                else if (c != null && down[i] <= standing[i]) down[i] = GameManagerBase.instance.gameTime;
            }
            return PlayerManager.scoreConfirmations.ContainsKey(0);
        }, 150f));
        return PlayerManager.scoreConfirmations[0];
    }

    // The score the time games (Avalanche, Booksquirm, Spleef, Boulder Dash) give a seat standing at game time t:
    // t/(timeLimit - 0.5) of 1000, at most 1000.
    public static int TimeScore(GameManagerBase game, float t)
    {
        return Mathf.Min(1000, (int)(t / (game.timeLimit - 0.5f) * 1000));
    }

    public bool Until(Func<bool> done, float seconds)
    {
        return GameHost.RunUntil(done, seconds);
    }

    // The seat's pad holds the button for the seconds of game time, then lets it go for as long.
    public void Press(string button, int seat = 0, float seconds = 0.05f)
    {
        Rewired.Player pad = Rewired.ReInput.players.GetPlayer(seat);
        pad.SetButton(button, true);
        Until(() => false, seconds);
        pad.SetButton(button, false);
        Until(() => false, seconds);
    }

    public static bool InScene(string name)
    {
        return SceneManager.GetActiveScene().name == name;
    }

    // A file of the repository, such as the README's input script.
    public static string RepoFile(params string[] parts)
    {
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string path = Path.Combine(dir.FullName, Path.Combine(parts));
            if (File.Exists(path)) return path;
        }
        throw new FileNotFoundException(Path.Combine(parts));
    }

    public void AssertNoExceptions()
    {
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    private void OnLog(string text, string stack, LogType type)
    {
        if (type == LogType.Exception) exceptions.Add(GameHost.Now.ToString("F2", CultureInfo.InvariantCulture) + " " + text + "\n" + stack);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        PlayerLoop.Reset();
        if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
    }
}
