using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "ControlRemapping", the controls scene no menu loads (started with --scene ControlRemapping): the camera and one
    /// canvas with ControlRemapping's main menu (8 rows), the binding table (11 actions with their joystick and
    /// keyboard/mouse columns, the joystick, invert and back rows), the input-detected text, the remap popup and the
    /// guided setup's panel.
    /// </summary>
    public static class ControlRemappingScene
    {
        private static readonly string[] MenuRows = { "< Player 1 >", "Remap Controls", "Guided Setup", "Restore Defaults",
            "Clear Joystick", "Clear Keyboard and Mouse", "Clear All Players", "Save and Return" };
        private static readonly string[] Actions = { "Move Left", "Move Right", "Move Up", "Move Down", "Jump", "Pickup/Use",
            "Punch", "Kick", "Rotate Camera X", "Rotate Camera Y", "Pause" };

        public static void Build()
        {
            SceneParts.CameraRig(new Vector3(0f, 1f, -10f), Quaternion.identity);
            GameObject canvas = SceneParts.Canvas().gameObject;
            ControlRemapping menu = canvas.AddComponent<ControlRemapping>();
            menu.unselectedColor = new Color(0.2f, 0.2f, 0.2f);
            for (int i = 0; i < MenuRows.Length; i++)
                menu.menuItems.Add(Label(canvas, MenuRows[i], new Vector3(-300f, 200f - 40f * i, 0f)));
            menu.controller = Label(canvas, "Assigned", new Vector3(200f, 260f, 0f));
            for (int i = 0; i < Actions.Length; i++)
            {
                float y = 220f - 30f * i;
                menu.controlsActions.Add(Label(canvas, Actions[i], new Vector3(0f, y, 0f)));
                menu.controlsController.Add(Label(canvas, "-", new Vector3(200f, y, 0f)));
                menu.controlsKeyboard.Add(Label(canvas, "-", new Vector3(400f, y, 0f)));
            }
            menu.invert = Label(canvas, "< Invert Joystick: OFF >", new Vector3(200f, -130f, 0f));
            menu.applyControls = Label(canvas, "Back", new Vector3(200f, -160f, 0f));
            menu.detected = Label(canvas, "", new Vector3(0f, -220f, 0f));

            menu.popup = SceneParts.Child(canvas, "Popup", Vector3.zero).AddComponent<Canvas>();
            menu.popupTextTop = SceneParts.Text(menu.popup.gameObject, "Popup Top", new Vector3(0f, 20f, 0f));
            menu.popupTextBot = SceneParts.Text(menu.popup.gameObject, "Popup Bottom", new Vector3(0f, -20f, 0f));
            menu.popup.gameObject.SetActive(false);
            menu.setupCanvas = SceneParts.Child(canvas, "Setup", Vector3.zero);
            menu.setup = SceneParts.Text(menu.setupCanvas, "Setup Text", Vector3.zero);
            menu.setupCanvas.SetActive(false);

            canvas.AddComponent<ControlsReport>().menu = menu;
        }

        private static TextMeshProUGUI Label(GameObject canvas, string text, Vector3 position)
        {
            TextMeshProUGUI label = SceneParts.Text(canvas, text.Length == 0 ? "Label" : text, position);
            label.text = text;
            return label;
        }
    }

    /// <summary>
    /// Prints what the controls menu shows for the report, as it changes: the menu and row, the player, the assigned
    /// joystick and invert, the table's joystick and keyboard/mouse labels, the popup and the guided setup's text.
    /// </summary>
    public sealed class ControlsReport : MonoBehaviour
    {
        public ControlRemapping menu;
        private readonly List<string> shown = new List<string>();

        private void LateUpdate()
        {
            var lines = new List<string>
            {
                string.Format("controls: {0}, {1} row {2}", menu.menuItems[0].text, menu.currentMenu == 0 ? "menu" : "table", menu.currentIndex),
                menu.controller.text + "  " + menu.invert.text,
                menu.popupOpen ? "popup: " + menu.popupTextTop.text + " / " + menu.popupTextBot.text : "",
                menu.isRunningSetup ? "setup: " + menu.setup.text : "",
            };
            lines.AddRange(menu.controlsActions.Select((a, i) => string.Format("  {0,-16} {1,-20} {2}", a.text, menu.controlsController[i].text, menu.controlsKeyboard[i].text)));
            for (int i = 0; i < lines.Count; i++)
            {
                if (i < shown.Count && shown[i] == lines[i]) continue;
                if (lines[i].Length > 0) Report.Out.WriteLine("   {0,5:F1} s {1}", GameHost.Now, lines[i]);
            }
            shown.Clear();
            shown.AddRange(lines);
        }
    }
}
