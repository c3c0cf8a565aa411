using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Host;
using UnityEngine;
using Xunit;

public class LobbyTests
{
    [Fact]
    public void ASeatJoinsDressesReadiesAndTheCountdownLaunchesTheNextGame()
    {
        LobbyInput input = new LobbyInput()
            .Tap(0, "A")                        // title: Local game
            .Tap(0, "A", 1f)                    // seat 0 joins
            .Stick(0, "Left_Stick_Y", -1)       // colour row
            .Stick(0, "Left_Stick_X", 1)        // colour 0 -> 1
            .Stick(0, "Left_Stick_Y", -1)       // first hat row
            .Stick(0, "Left_Stick_X", -1)       // hat 0 -> the last hat, locked
            .Stick(0, "Left_Stick_Y", -1)       // refused: a locked hat keeps the cursor on its row
            .Tap(0, "A");                       // nothing on a hat row
        float lockedHat = input.Time + 0.3f;
        input.Stick(0, "Left_Stick_X", 1)       // still on the first hat row: back to hat 0
            .Stick(0, "Left_Stick_Y", -1)
            .Stick(0, "Left_Stick_Y", -1)
            .Stick(0, "Left_Stick_Y", -1)       // Ready row
            .Tap(0, "A");                       // ready

        using (var run = new HostRun(input.ToString()))
        {
            Assert.True(run.Until(() => GameHost.Now >= lockedHat, 30f));
            CharacterSetupGame lobby = (CharacterSetupGame)GameManagerBase.instance;
            PlayerSetupUI seat = lobby.uis[0];
            int lastHat = PlayerManager.instance.costumes.Count - 1;
            Assert.True(seat.joined);
            Assert.Equal(1, PlayerManager.instance.players[0].PlayerColorIndex);
            Assert.Equal(new[] { lastHat, 0, 0 }, seat.playerHat);
            Assert.Equal(lastHat, PlayerManager.instance.networkData.state.playerData[0].playerCostume[0]);
            Assert.False(seat.ready.isReady);

            Assert.True(run.Until(() => lobby.everyoneReady, 10f));
            float readyAt = GameHost.Now;
            Assert.Equal(new[] { 0, 0, 0 }, seat.playerHat);
            // The profile keeps the seat's looks; a fresh profile has hat 0 unlocked and nothing else.
            Assert.Equal(1, SaveManager.instance.data.P1_Color);
            Assert.Equal(seat.playerName.GetRawString(), SaveManager.instance.data.P1_Name);
            Assert.Single(SaveManager.instance.unlockedHats, h => h);
            Assert.True(SaveManager.instance.unlockedHats[0]);

            // Bots are off until the game setup says otherwise: the seats nobody readied drop out.
            Assert.True(run.Until(() => TransitionManager.instance.isLoadingLevel, 10f));
            Assert.InRange(GameHost.Now - readyAt, 4.9f, 5.3f);
            for (int i = 1; i < 4; i++)
                Assert.True(PlayerManager.instance.players[i].isAI && !PlayerManager.instance.players[i].isEnabled, "seat " + i);
            Assert.True(PlayerManager.instance.players[0].isEnabled && !PlayerManager.instance.players[0].isAI);
            Assert.Equal(1, PlayerManager.instance.networkData.state.totalPlayers);
            Assert.True(run.Until(() => TransitionManager.instance.transitionController != null, 5f));
            int next = PlayerManager.instance.networkData.state.nextGame;
            Assert.Equal(GamesManager.instance.games[next].sceneName, TransitionManager.instance.transitionController.sceneToLoad);
            run.AssertNoExceptions();
        }
    }

    [Fact]
    public void ColoursDoNotClash()
    {
        LobbyInput input = new LobbyInput()
            .Tap(0, "A")                        // title: Local game
            .Tap(0, "A", 1f)                    // seat 0 joins with colour 0
            .Tap(1, "A")                        // seat 1 joins with colour 6
            .Stick(1, "Left_Stick_Y", -1)
            .Stick(1, "Left_Stick_X", 1)        // 6 -> 7
            .Stick(1, "Left_Stick_X", 1)        // 7 -> 0 is seat 0's: 1
            .Stick(0, "Left_Stick_Y", -1)
            .Stick(0, "Left_Stick_X", 1);       // 0 -> 1 is seat 1's: 2, which empty seat 2 then gives up

        using (var run = new HostRun(input.ToString()))
        {
            Assert.True(run.Until(() => GameHost.Now >= input.Time + 0.5f, 30f));
            List<PlayerData> seats = PlayerManager.instance.players;
            Assert.Equal(1, seats[1].PlayerColorIndex);
            Assert.Equal(2, seats[0].PlayerColorIndex);
            Assert.Equal(4, seats.Select(s => s.PlayerColorIndex).Distinct().Count());
            run.AssertNoExceptions();
        }
    }

    [Fact]
    public void UnreadyingStopsTheCountdown()
    {
        LobbyInput input = new LobbyInput()
            .Tap(0, "A")
            .Tap(0, "A", 1f);
        for (int i = 0; i < 5; i++) input.Stick(0, "Left_Stick_Y", -1);
        input.Tap(0, "A")                       // ready: the countdown starts
            .Tap(0, "B", 3f);                   // unready with 2 s to go

        using (var run = new HostRun(input.ToString()))
        {
            CharacterSetupGame lobby = null;
            Assert.True(run.Until(() => (lobby = GameManagerBase.instance as CharacterSetupGame) != null && lobby.readyTimer < 4f, 30f));
            Assert.True(run.Until(() => !lobby.everyoneReady, 5f));
            Assert.True(run.Until(() => GameHost.Now >= input.Time + 5f, 10f));
            Assert.Equal(5f, lobby.readyTimer);
            Assert.False(TransitionManager.instance.isLoadingLevel);
            Assert.False(lobby.partyLights.activeSelf);
            run.AssertNoExceptions();
        }
    }
}

/// <summary>
/// Timed presses for the lobby's tests in the host's input-script form; each press comes a gap after the one before,
/// from 6 s (the title is up by then).
/// </summary>
internal sealed class LobbyInput
{
    private readonly StringBuilder lines = new StringBuilder();

    public float Time = 6f;

    public LobbyInput Tap(int pad, string button, float gap = 0.4f)
    {
        return Press(pad, button, 1f, gap);
    }

    public LobbyInput Stick(int pad, string axis, float value, float gap = 0.4f)
    {
        return Press(pad, axis, value, gap);
    }

    public LobbyInput Hold(int pad, string button, float seconds, float gap = 0.4f)
    {
        Time += gap;
        Line(Time, pad, button, 1f);
        Line(Time + seconds, pad, button, 0f);
        Time += seconds;
        return this;
    }

    private LobbyInput Press(int pad, string action, float value, float gap)
    {
        Time += gap;
        Line(Time, pad, action, value);
        Line(Time + 0.1f, pad, action, 0f);
        return this;
    }

    private void Line(float time, int pad, string action, float value)
    {
        lines.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", time, pad, action, value));
    }

    public override string ToString()
    {
        return lines.ToString();
    }
}
