using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Host;
using Xunit;

/// <summary>
/// Online play between two instances on this machine: this test process is one (HostRun), the other is the host program
/// started with `dotnet Host.dll` and an input script under host/online. Both share a room-list folder (the Photon
/// cloud's stand-in), each has its own port, data folder and Steam name.
/// </summary>
public class OnlineTests
{
    // The other instance: its report lines as it prints them.
    private sealed class Instance : IDisposable
    {
        private readonly Process process;
        private readonly string data = Path.Combine(Path.GetTempPath(), "host-tests-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Lines = new List<string>();

        public Instance(string script, int port, string lobby, string steamName, int maxSeconds = 200, params string[] options)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--input", HostRun.RepoFile("host", "online", script),
                "--frame", "0.05", "--max-seconds", maxSeconds.ToString(), "--quiet", "--port", port.ToString(), "--lobby", lobby, "--steam-name", steamName, "--data", data }.Concat(options))
                start.ArgumentList.Add(arg);
            process = Process.Start(start);
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (Lines) Lines.Add(e.Data); };
            process.BeginOutputReadLine();
        }

        public bool Printed(string text)
        {
            lock (Lines) return Lines.Any(l => l.Contains(text));
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            process.WaitForExit();
            if (Directory.Exists(data)) Directory.Delete(data, true);
        }
    }

    private readonly string lobby = Path.Combine(Path.GetTempPath(), "host-tests-lobby-" + Guid.NewGuid().ToString("N"));

    private HostRun Browser(string script, int port)
    {
        return new HostRun(new HostOptions { InputScript = InputScript.Read(HostRun.RepoFile("host", "online", script)), Port = port, Lobby = lobby, SteamName = "Alice" });
    }

    // Steps this instance until done() holds or the real seconds pass (the other instance runs in its own time).
    private static bool Within(Func<bool> done, double seconds)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            GameHost.Step();
        }
        return true;
    }

    // Waits (in real time) for the other instance (and a second host, if any) to host its room and open its lobby (or
    // print another line), then boots this one with the script.
    private HostRun JoinerOf(Instance host, string script, int port, string waitFor = "== scene OnlineCharacterSetup", Instance secondHost = null)
    {
        WaitFor(host, waitFor);
        if (secondHost != null) WaitFor(secondHost, waitFor);
        return Browser(script, port);
    }

    // Another client, started with the script as JoinerOf boots this one.
    private Instance ClientOf(Instance host, string script, string waitFor)
    {
        WaitFor(host, waitFor);
        return new Instance(script, 27216, lobby, "Bob", 90);
    }

    private static void WaitFor(Instance host, string line)
    {
        var clock = Stopwatch.StartNew();
        while (!host.Printed(line) && clock.Elapsed.TotalSeconds < 60) System.Threading.Thread.Sleep(50);
    }

    // Host with a password and join: the private room refuses a join without it, as the code words it, and lets the right
    // one in: the client gets the next free seat, follows the host into the online lobby, sees the host's goober in seat
    // 0 and spawns its own in seat 1.
    [Fact]
    public void APrivateRoomRefusesAWrongPasswordAndLetsTheRightOneIn()
    {
        using (var host = new Instance("host-password.txt", 27204, lobby, "Alice"))
        using (var run = JoinerOf(host, "join-password.txt", 27203))
        {
            var statuses = new List<string>();
            Assert.True(Within(() =>
            {
                if (OnlineSetup.instance != null) statuses.Add(OnlineSetup.instance.statusText.text);
                return HostRun.InScene("OnlineCharacterSetup") && GameManagerBase.instance.characters[0] != null && GameManagerBase.instance.characters[1] != null;
            }, 60), "the client never got into the lobby with both goobers: " + string.Join(",", statuses.Where((s, i) => i == 0 || statuses[i - 1] != s)) + " / " + string.Join("\n", host.Lines.Skip(host.Lines.Count - 30)));
            Assert.Contains("Failure: Wrong Password", statuses);
            Assert.Equal(new[] { 1, -1, -1, -1 }, PlayerManager.instance.localToOnline);
            Assert.False(GameManagerBase.instance.characters[0].GetComponent<BoltEntity>().isOwner);
            Assert.True(GameManagerBase.instance.characters[1].GetComponent<BoltEntity>().isOwner);
            Assert.Equal(0, GameManagerBase.instance.characters[0].GetComponent<NetworkedGooberController>().onlineIndex);
            run.AssertNoExceptions();
        }
        Directory.Delete(lobby, true);
    }

    // A minigame together: the host picks Goober Grab alone and readies, the client readies, the host holds A; after
    // the countdown Goober Grab loads on both with seats 0 (host) and 1 (client) human and the others bots, both seats
    // jump and run about, and both instances confirm the same scores and count the same tally in the score scene. In
    // the round each opens the quit menu with the keyboard's Start (Tab), and the game's time goes on.
    [Fact]
    public void TwoInstancesPlayGooberGrabThroughTheScoreScene()
    {
        using (var host = new Instance("host-match.txt", 27206, lobby, "Alice"))
        using (var run = JoinerOf(host, "join-match.txt", 27205))
        {
            EventLog log = EventLog.Start();
            Assert.True(Within(() => HostRun.InScene("GooberGrab"), 60), "Goober Grab never loaded");
            Assert.Equal(1, PlayerManager.instance.localToOnline[0]);
            Assert.All(PlayerManager.instance.players, p => Assert.True(p.isEnabled));
            Assert.True(Within(() => QuitGameMenu.on, 30), "Tab never opened the quit menu");
            float time = GameManagerBase.instance.gameTime;
            run.Until(() => false, 0.2f);
            Assert.True(QuitGameMenu.on && !GameTimeManager.instance.paused && GameManagerBase.instance.gameTime > time);
            Assert.True(Within(() => PlayerManager.scoreConfirmations.ContainsKey(0), 90), "the round confirmed no scores");
            List<int> confirmed = PlayerManager.scoreConfirmations[0];
            Assert.Contains(log.Of<PlayerJumpEvent>(), e => e.onlineIndex == 0);
            Assert.Contains(log.Of<PlayerJumpEvent>(), e => e.onlineIndex == 1);
            Assert.True(Within(() => HostRun.InScene("OnlineScoreScene") && ((OnlineScoreScene)UnityEngine.Object.FindObjectsOfType<OnlineScoreScene>()[0]).doneScores, 30));
            string tally = "round " + string.Join(", ", confirmed) + " -> totals " + string.Join(", ", PlayerManager.instance.players.Select(p => p.displayedScore));
            Assert.True(Within(() => host.Printed(tally), 30), "the host's tally differs from " + tally);
            Assert.True(host.Printed("confirmed game 0: " + string.Join(", ", confirmed)));
            Assert.True(host.Printed(": open on Resume") && !host.Printed("the game paused"));
            run.AssertNoExceptions();
        }
        Directory.Delete(lobby, true);
    }

    // Chat and leaving the lobby: this instance hosts; the other joins, chats a line with a dirty word (Return opens and
    // sends it, and leaves the quit menu shut), opens the quit menu with Tab, with the game's time going on, and quits.
    // The line reaches the host filtered, in the joined seat's name; the dropped client frees its seat, and the host's
    // chat says it left.
    [Fact]
    public void ChatReachesTheHostFilteredAndAClientThatLeavesTheLobbyFreesItsSeat()
    {
        using (var run = Browser("host.txt", 27207))
        {
            Assert.True(run.Until(() => HostRun.InScene("OnlineCharacterSetup"), 30f));
            using (var client = new Instance("join-chat.txt", 27208, lobby, "Bob", 26))
            {
                INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
                Assert.True(Within(() => state.playerData[1].isAssigned, 30), "the client never took seat 1");
                ChatManager chat = ChatManager.instance;
                Assert.True(Within(() => chat.chatLog.text.Contains("hello ****"), 30), "no chat line came: " + chat.chatLog.text);
                Assert.Contains(PlayerManager.instance.players[1].playerName + "</color>: hello ****", chat.chatLog.text);
                Assert.True(Within(() => !state.playerData[1].isAssigned, 30), "the seat stayed taken");
                Assert.False(PlayerManager.instance.players[1].isAssigned);
                Assert.True(Within(() => chat.chatLog.text.EndsWith("</color>: left the game"), 5), chat.chatLog.text);
                lock (client.Lines)
                    Assert.Equal(new[] { "hello ****", "open on Resume" }, client.Lines.Where(l => l.Contains("   chat at") || l.Contains("quit menu at")).Select(l => l.Split(": ").Last()));
            }
            run.AssertNoExceptions();
        }
        Directory.Delete(lobby, true);
    }

    // Disconnects: a client that quits during Goober Grab is replaced by a bot and the round goes on to its confirmed
    // scores; a server that goes away sends its client to ShutdownNetwork, which shows the error and leads back to the
    // menu with four local seats.
    [Fact]
    public void AClientThatLeavesARoundIsReplacedByABotAndAServerThatGoesAwaySendsItsClientBackToTheMenu()
    {
        using (var run = Browser("host-match.txt", 27209))
        {
            Assert.True(run.Until(() => HostRun.InScene("OnlineCharacterSetup"), 30f));
            using (var client = new Instance("join-match.txt", 27210, lobby, "Bob", 50))
            {
                Assert.True(Within(() => HostRun.InScene("GooberGrab") && GameManagerBase.instance.gameStarted, 60), "Goober Grab never started");
                Assert.False(PlayerManager.instance.players[1].isAI);
                Assert.True(Within(() => PlayerManager.instance.players[1].isAI, 30), "the client's seat was not handed to a bot");
                Assert.True(PlayerManager.instance.players[1].isLocal);
                Assert.True(Within(() => ChatManager.instance.chatLog.text.Contains("left the game and will be replaced by a bot"), 5));
                Assert.True(Within(() => PlayerManager.scoreConfirmations.ContainsKey(0), 60), "the round did not go on to its scores");
                Assert.Equal(4, PlayerManager.scoreConfirmations[0].Count);
            }
            run.AssertNoExceptions();
        }
        using (var host = new Instance("host.txt", 27212, lobby, "Alice", 24))
        using (var run = JoinerOf(host, "join.txt", 27211))
        {
            Assert.True(Within(() => HostRun.InScene("OnlineCharacterSetup"), 30));
            Assert.True(Within(() => HostRun.InScene("ShutdownNetwork"), 30), "the client stayed after its server went away");
            Assert.Equal(1, NetworkManager.instance.lastError);
            Assert.True(Within(() => UnityEngine.Object.FindObjectsOfType<ShutdownNetwork>()[0].error.text == "Could not connect. Returning to the menu...", 2));
            Assert.True(Within(() => HostRun.InScene("CharacterSetupScene") && BoltNetwork.isServer, 20), "no way back to the menu");
            Assert.True(NetworkManager.instance.isSinglePlayer);
            Assert.Equal(4, PlayerManager.instance.localPlayers);
            run.AssertNoExceptions();
        }
        Directory.Delete(lobby, true);
    }

    // The admission rules as the joining instance meets them: with two open rooms listed, Find game tries one of them
    // (a single connect) and gets into it; a room whose seats a client with three local players took is listed 4/4 at
    // the host's next update of its room, so one more player doesn't fit, and 1/4 again at the update after they leave;
    // a room whose match has started (the host readied alone and started) is refused; a room of another version is
    // refused. Each refusal is the browser's own, worded as the code words it, with no connect.
    [Theory]
    [InlineData("host.txt", "== scene OnlineCharacterSetup", "find.txt", null, null, null)]
    [InlineData("host.txt", "== scene OnlineCharacterSetup", "browse.txt", null, "Failure: Room is full!", "join-three.txt")]
    [InlineData("host-match.txt", "== scene GooberGrab", "join.txt", null, "Failure: Game already started!", null)]
    [InlineData("host.txt", "== scene OnlineCharacterSetup", "join.txt", "0.9.7", "Failure: Version mismatch", null)]
    public void TheJoiningInstanceMeetsTheRoomsAdmissionRules(string hostScript, string waitFor, string joinScript, string version, string refusal, string seated)
    {
        bool find = joinScript == "find.txt";
        using (var host = new Instance(hostScript, 27214, lobby, "Alice"))
        using (var secondHost = find ? new Instance(hostScript, 27216, lobby, "Carol") : null)
        using (var client = seated == null ? null : ClientOf(host, seated, waitFor))
        using (var run = JoinerOf(host, joinScript, 27213, waitFor, secondHost))
        {
            Assert.True(run.Until(() => HostRun.InScene("CharacterSetupScene"), 10f));
            if (version != null) OptionsManager.instance.version = version;
            EventLog log = EventLog.Start();
            ServerBrowserRoomUI row = null;
            if (seated != null)
            {
                Assert.True(Within(() => OnlineSetup.instance != null && (row = OnlineSetup.instance.serversUI[0]).numPlayers.text == "4/4", 120), "the room was never listed full");
                // Pad 0 joins the first row as join.txt does: down twice to the row, A, down to Join_Game, A (a button
                // takes 1 and 0 as an axis does).
                Rewired.Player pad = Rewired.ReInput.players.GetPlayer(0);
                foreach (string press in new[] { "Left Stick Y", "Left Stick Y", "A", "Left Stick Y", "A" })
                {
                    pad.SetAxis(press, press == "A" ? 1f : -1f);
                    run.Until(() => false, 0.1f);
                    pad.SetAxis(press, 0f);
                    run.Until(() => false, 0.3f);
                }
            }
            var statuses = new List<string>();
            int listed = 0; // the rows the browser lists while it waits for a press
            Assert.True(Within(() =>
            {
                if (OnlineSetup.instance != null) statuses.Add(OnlineSetup.instance.statusText.text);
                if (OnlineSetup.instance != null && OnlineSetup.instance.currentState == OnlineSetup.ServerBrowserState.READY)
                    listed = OnlineSetup.instance.serversUI.Count(r => !r.cleared);
                return HostRun.InScene("OnlineCharacterSetup") || statuses.Any(s => s.StartsWith("Failure"));
            }, 60), "neither joined nor refused");
            if (find)
            {
                Assert.Equal(2, listed);
                Assert.Equal(1, log.connectAttempts);
            }
            if (refusal == null) Assert.Equal(1, PlayerManager.instance.localToOnline[0]);
            else
            {
                Assert.Equal(refusal, statuses.First(s => s.StartsWith("Failure")));
                Assert.Equal(0, log.connectAttempts);
            }
            if (seated != null) Assert.True(Within(() => row.numPlayers.text == "1/4", 120), "the room stayed full after the client left");
            run.AssertNoExceptions();
        }
        Directory.Delete(lobby, true);
    }

    // Browse: the region found by the code's fallback with its ping text, an empty list's message, then the room the
    // other instance creates, as its row shows it.
    [Fact]
    public void TheBrowserListsTheRoomAnotherInstanceHosts()
    {
        using (var run = Browser("browse.txt", 27201))
        {
            Assert.True(run.Until(() => OnlineSetup.instance != null && OnlineSetup.instance.currentState == OnlineSetup.ServerBrowserState.READY, 30f));
            OnlineSetup setup = OnlineSetup.instance;
            Assert.Equal("< Europe (Ping failed) >", setup.regionSelector.text);
            Assert.Equal("No games found :(", setup.serversUI[0].currentGameMode.text);
            Assert.Equal("< Page 1 of 1 >", setup.pageSelector.text);
            using (var host = new Instance("host.txt", 27202, lobby, "Bob"))
            {
                Assert.True(Within(() => !setup.serversUI[0].cleared, 60), "the hosted room never showed");
                ServerBrowserRoomUI row = setup.serversUI[0];
                Assert.Equal(new[] { "Bob", "1/4", GamesManager.instance.GetGameModeStringFromInt(0), "0m", "Public", "Open" },
                    new[] { row.gameName.text, row.numPlayers.text, row.currentGameMode.text, row.serverAge.text, row.roomType.text, row.roomStatus.text });
                Assert.True(host.Printed("== scene BoltSetup"));
            }
            run.AssertNoExceptions();
        }
        Directory.Delete(lobby, true);
    }

    // The developers' harness (--bolt-menu): this instance clicks BoltMenu's Start Server, which loads BoltSetup and the
    // online lobby; the other clicks Start Client, which connects to 127.0.0.1:27000 with no token. The server gives it
    // seat 1, it follows the server into the lobby, and its goober reaches the server.
    [Fact]
    public void BoltMenusStartServerAndStartClientConnectTwoInstances()
    {
        using (var run = new HostRun(new HostOptions { InputScript = InputScript.Read(HostRun.RepoFile("host", "online", "boltmenu-server.txt")), BoltMenu = true }))
        {
            Assert.True(run.Until(() => HostRun.InScene("OnlineCharacterSetup"), 30f));
            using (var client = new Instance("boltmenu-client.txt", 27215, lobby, "Bob", 30, "--bolt-menu"))
            {
                Assert.True(Within(() => GameManagerBase.instance.characters[1] != null, 30), "the client's goober never came: " + string.Join("\n", client.Lines));
                Assert.True(PlayerManager.instance.networkData.state.playerData[1].isAssigned);
                Assert.Single(BoltNetwork.connections);
                Assert.True(Within(() => client.Printed("== scene OnlineCharacterSetup"), 30), string.Join("\n", client.Lines));
                Assert.True(client.Printed("bolt connected") && client.Printed("127.0.0.1:27000], client seats 1, -1, -1, -1"));
            }
            run.AssertNoExceptions();
        }
    }
}
