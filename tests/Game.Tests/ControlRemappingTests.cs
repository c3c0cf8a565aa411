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
        using (var run = new HostRun(InputScript.Read(HostRun.RepoFile("host", "scene-scripts", "controlremapping.txt")), "ControlRemapping", 2))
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

    private static string[] Bindings(ControllerMap map, string action)
    {
        return map.GetElementMapsWithAction(action).Select(m => m.elementIdentifierName + "-" + m.axisContribution).OrderBy(s => s).ToArray();
    }
}
