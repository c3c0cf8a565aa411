using System.IO;
using System.Linq;
using Host;
using Rewired;
using UnityEngine;
using Xunit;

public class ControlRemappingTests
{
    // The README's two runs. In the controls scene (started with --scene, two gamepads) player 1 remaps the four moves to
    // J, L, I and K, Jump to the mouse's left button and Punch to joystick 0's right shoulder, and sets invert X; player 2
    // runs the guided setup on joystick 1 and remaps Move Down to the mouse's right button, which shows on the Move Down
    // row; Save and Return stores the bindings and loads the lobby. At the next start they are loaded, and seat 0 plays
    // Jumpman's round on those keys and that button: it jumps and picks items up.
    [Fact]
    public void RemappedBindingsAreSavedLoadedAtTheNextStartAndDriveAGoober()
    {
        string saved;
        using (var run = new HostRun(InputScript.Read(HostRun.RepoFile("host", "scene-scripts", "controlremapping.txt")), "ControlRemapping", joysticks: 2))
        {
            string moveDown = null, moveLeft = null;
            Assert.True(run.Until(() =>
            {
                ControlRemapping menu = Object.FindObjectsOfType<ControlRemapping>().FirstOrDefault();
                if (menu != null && menu.currentPlayer == 1)
                {
                    moveLeft = menu.controlsController[0].text;
                    moveDown = menu.controlsKeyboard[3].text;
                }
                return HostRun.InScene("CharacterSetupScene");
            }, 70f));
            Assert.Equal("D-Pad Left", moveLeft);
            Assert.Equal("Right Mouse Button", moveDown);

            Rewired.Player one = ReInput.players.GetPlayer(0);
            ControllerMap keys = one.controllers.maps.GetAllMaps(ControllerType.Keyboard).First();
            Assert.Equal(new[] { "J-Negative", "L-Positive" }, Bindings(keys, "Left Stick X"));
            Assert.Equal(new[] { "I-Positive", "K-Negative" }, Bindings(keys, "Left Stick Y"));
            Assert.Empty(keys.GetElementMapsWithAction("A"));
            Assert.Equal("Left Mouse Button", one.controllers.maps.GetAllMaps(ControllerType.Mouse).First().GetFirstElementMapWithAction("A").elementIdentifierName);
            ControllerMap pad = one.controllers.maps.GetAllMaps(ControllerType.Joystick).Single();
            Assert.Equal("Right Shoulder", pad.GetFirstElementMapWithAction("X").elementIdentifierName);
            Assert.True(pad.GetElementMapsWithAction("Left Stick X").Single().invert);
            Assert.False(pad.GetElementMapsWithAction("Left Stick Y").Single().invert);
            ControllerMap pad2 = ReInput.players.GetPlayer(1).controllers.maps.GetAllMaps(ControllerType.Joystick).Single();
            Assert.Equal(1, pad2.controllerId);
            Assert.Equal(new[] { "D-Pad Left-Negative", "D-Pad Right-Positive" }, Bindings(pad2, "Left Stick X"));
            Assert.Equal("Back", pad2.GetFirstElementMapWithAction("Start").elementIdentifierName);
            run.AssertNoExceptions();
            saved = File.ReadAllText(Path.Combine(run.DataFolder, "Rewired", "UserData.json"));
        }

        string data = Path.Combine(Path.GetTempPath(), "host-tests-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(data, "Rewired"));
        File.WriteAllText(Path.Combine(data, "Rewired", "UserData.json"), saved);
        using (var run = new HostRun(InputScript.Read(HostRun.RepoFile("host", "controls-jumpman.txt")), dataFolder: data))
        {
            EventLog log = EventLog.Start();
            Assert.Equal(new[] { "J-Negative", "L-Positive" }, Bindings(ReInput.players.GetPlayer(0).controllers.maps.GetAllMaps(ControllerType.Keyboard).First(), "Left Stick X"));
            var scores = run.UntilConfirmed("Jumpman");
            Assert.Contains(log.Of<PlayerJumpEvent>(), e => e.onlineIndex == 0);
            Assert.True(scores[0] > 0 && scores[0] % 35 == 0, "seat 0 scored " + scores[0]);
            run.AssertNoExceptions();
        }
    }

    // The menu's rows 3 to 6 for player 2 (on joystick 1, less its Punch, and with a key of its own): defaults bring back
    // the joystick's 9 bindings and the (empty) keyboard, row 4 clears the joystick, row 5 the keyboard and mouse (never
    // player 1's), row 6 every player's bindings but player 1's keyboard and mouse.
    [Theory]
    [InlineData(3, 9, 0)]
    [InlineData(4, 0, 1)]
    [InlineData(5, 8, 0)]
    [InlineData(6, 0, 0)]
    public void TheMenuRowsRestoreOrClearBindings(int row, int padBindings, int keyBindings)
    {
        using (var run = new HostRun("", "ControlRemapping", joysticks: 2))
        {
            Assert.True(run.Until(() => HostRun.InScene("ControlRemapping"), 10f));
            ControlRemapping menu = Object.FindObjectsOfType<ControlRemapping>().Single();
            run.Until(() => false, 0.5f);
            menu.currentPlayer = 1;
            Rewired.Player two = ReInput.players.GetPlayer(1);
            two.controllers.maps.GetAllMaps(ControllerType.Keyboard).First().CreateElementMap(ReInput.mapping.GetAction("A").id, Pole.Positive, KeyCode.G, ModifierKeyFlags.None);
            two.controllers.maps.GetAllMaps(ControllerType.Joystick).Single().DeleteElementMapsWithAction("X");
            menu.currentIndex = row;
            ReInput.players.GetPlayer(0).SetButton("A", true);
            run.Until(() => false, 0.2f);
            Assert.Equal(padBindings, two.controllers.maps.GetAllMaps(ControllerType.Joystick).Sum(m => m.GetElementMaps().Length));
            Assert.Equal(keyBindings, two.controllers.maps.GetAllMaps(ControllerType.Keyboard).Sum(m => m.GetElementMaps().Length));
            Assert.Equal(13, ReInput.players.GetPlayer(0).controllers.maps.GetAllMaps(ControllerType.Keyboard).Single().GetElementMaps().Length);
            Assert.Equal(padBindings == 0 ? "-" : "A", menu.controlsController[4].text);
            if (row == 6) Assert.Empty(ReInput.players.GetPlayer(0).controllers.maps.GetAllMaps(ControllerType.Joystick).Single().GetElementMaps());
            run.AssertNoExceptions();
        }
    }

    // A joystick on a stick row: a button takes its row's pole and keeps the other pole's button; an axis replaces both
    // with the one full axis, which fills both rows.
    [Fact]
    public void AStickRowTakesAButtonPerPoleOrOneWholeAxis()
    {
        using (var run = new HostRun("", "ControlRemapping", joysticks: 1))
        {
            Assert.True(run.Until(() => HostRun.InScene("ControlRemapping"), 10f));
            ControlRemapping menu = Object.FindObjectsOfType<ControlRemapping>().Single();
            run.Until(() => false, 0.5f);
            Joystick pad = ReInput.controllers.Joysticks[0];
            ControllerMap map = ReInput.players.GetPlayer(0).controllers.maps.GetAllMaps(ControllerType.Joystick).Single();
            foreach (var (row, element) in new[] { (3, "Y"), (4, "X") })
            {
                menu.currentMenu = 1;
                menu.currentIndex = row;
                menu.SetPopup(row - 1);
                pad.SetElement(element, 1f);
                run.Until(() => false, 0.1f);
                pad.SetElement(element, 0f);
                run.Until(() => false, 0.5f);
            }
            Assert.Equal(new[] { "X-Negative", "Y-Positive" }, Bindings(map, "Left Stick Y"));
            Assert.Equal(new[] { "Y", "X" }, new[] { menu.controlsController[2].text, menu.controlsController[3].text });
            menu.SetPopup(3);
            pad.SetElement("Right Stick Y", -1f);
            run.Until(() => false, 0.5f);
            Assert.Equal(new[] { "Right Stick Y-Positive" }, Bindings(map, "Left Stick Y"));
            Assert.Equal(AxisRange.Full, map.GetElementMapsWithAction("Left Stick Y")[0].axisRange);
            Assert.Equal(new[] { "Right Stick Y", "Right Stick Y" }, new[] { menu.controlsController[2].text, menu.controlsController[3].text });
            run.AssertNoExceptions();
        }
    }

    // The table's joystick row, right: a player on a joystick moves to the next one (wrapping), and one with none is given
    // joystick 0 first; either way the player's joystick starts with no bindings, and the label names it.
    [Theory]
    [InlineData(0, 1)]
    [InlineData(2, 0)]
    public void TheJoystickRowPicksTheNextJoystickWithNoBindings(int player, int joystick)
    {
        using (var run = new HostRun("", "ControlRemapping", joysticks: 2))
        {
            Assert.True(run.Until(() => HostRun.InScene("ControlRemapping"), 10f));
            ControlRemapping menu = Object.FindObjectsOfType<ControlRemapping>().Single();
            run.Until(() => false, 0.5f);
            menu.currentPlayer = player;
            menu.currentMenu = 1;
            menu.currentIndex = 0;
            ReInput.players.GetPlayer(0).SetAxis("Left Stick X", 1f);
            run.Until(() => false, 0.1f);
            Rewired.Player p = ReInput.players.GetPlayer(player);
            Assert.Equal(new[] { joystick }, p.controllers.Joysticks.Select(j => j.id).ToArray());
            Assert.Empty(p.controllers.maps.GetAllMaps(ControllerType.Joystick).Single().GetElementMaps());
            Assert.Equal("< Assigned: Gamepad " + (joystick + 1) + " - id: " + joystick + " >", menu.controller.text);
            run.AssertNoExceptions();
        }
    }

    private static string[] Bindings(ControllerMap map, string action)
    {
        return map.GetElementMapsWithAction(action).Select(m => m.elementIdentifierName + "-" + m.axisContribution).OrderBy(s => s).ToArray();
    }
}
