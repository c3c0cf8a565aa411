using TMPro;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The lobby's options screen (OptionsMenu, closed until the title's Options opens it): its title, a row for each of
    /// OptionsMenu's rows (the label left and, for a setting, its value right) and the hint, localized as one list of
    /// strings; page 1, the controls submenu (ControlsMenu): player, device, the nine bindings, invert (IndexProperty and
    /// DynamicText), clear, defaults and back, with a prompt for each binding row, the waiting popup and the detected
    /// input. The screen is watched for the report.
    /// </summary>
    public static class OptionsScreen
    {
        public static OptionsMenu Build(GameObject canvas)
        {
            var go = new GameObject("Options Screen");
            go.transform.SetParent(canvas.transform, false);
            go.SetActive(false);
            OptionsMenu options = go.AddComponent<OptionsMenu>();
            CharacterSetupScene.Text(go, "Title", "LOBBY_OPTIONS", new Vector3(0f, 420f, 0f));
            string[] rows = { "OPT_RESOLUTION", "OPT_FULLSCREEN", "OPT_QUALITY", "OPT_FPS", "OPT_CAMERA", "OPT_MUSIC", "OPT_SFX", "OPT_LANGUAGE",
                "OPT_ICONS", "OPT_SCREENSHAKE", "OPT_COLORBLIND", "OPT_CONTROLS", "LOBBY_APPLY", "OPT_BACK" };
            for (int i = 0; i < rows.Length; i++)
            {
                options.items.Add(CharacterSetupScene.Text(go, "Label " + (i + 1), rows[i], new Vector3(-200f, 340f - 55f * i, 0f)));
                if (i <= OptionsMenu.COLORBLIND) options.values.Add(CharacterSetupScene.Text(go, "Value " + (i + 1), null, new Vector3(200f, 340f - 55f * i, 0f)));
            }
            TextMeshProUGUI hint = CharacterSetupScene.Text(go, "Hint", null, new Vector3(0f, -450f, 0f));
            hint.gameObject.AddComponent<SetLocalizedTextMultiple>().id = new[] { "OPT_HINT_CHOOSE", "OPT_HINT_CHANGE" };
            options.controls = Controls(go, options);
            canvas.AddComponent<OptionsReport>().menu = options;
            return options;
        }

        private static ControlsMenu Controls(GameObject screen, OptionsMenu options)
        {
            GameObject go = SceneParts.Child(screen, "Controls", new Vector3(0f, 0f, 0f));
            ControlsMenu controls = go.AddComponent<ControlsMenu>();
            controls.options = options;
            string[] rows = { "Player", "Device", "Move Left", "Move Right", "Move Up", "Move Down", "Jump", "Pickup/Use", "Punch", "Kick",
                "Pause", "Invert", "Clear joystick", "Defaults", "Back" };
            for (int i = 0; i < rows.Length; i++)
            {
                TextMeshProUGUI label = SceneParts.Text(go, "Controls Label " + (i + 1), new Vector3(-200f, 340f - 50f * i, 0f));
                label.text = rows[i];
                controls.items.Add(label);
                controls.itemsVal.Add(SceneParts.Text(go, "Controls Value " + (i + 1), new Vector3(200f, 340f - 50f * i, 0f)));
                if (i >= 2 && i <= 10) controls.buttons.Add(SceneParts.Child(go, "Prompt " + (i + 1), new Vector3(400f, 340f - 50f * i, 0f)));
            }
            controls.itemsVal[11].gameObject.AddComponent<IndexProperty>();
            controls.itemsVal[11].gameObject.AddComponent<DynamicText>().values.AddRange(new[] { "OFF", "X", "Y", "XY" });
            controls.waitingForInput = SceneParts.Text(go, "Waiting For Input", new Vector3(0f, 0f, 0f)).gameObject;
            controls.waitingForInput.GetComponent<TextMeshProUGUI>().text = "Press a key or a button...";
            controls.detected = SceneParts.Text(go, "Detected", new Vector3(0f, -450f, 0f));
            return controls;
        }
    }

    /// <summary>
    /// Watches the options screen for the report: what the options are as it opens, and what the game made of them as it
    /// closes; the controls page's rows as it opens and closes.
    /// </summary>
    public sealed class OptionsReport : MonoBehaviour
    {
        public OptionsMenu menu;
        private bool open;
        private int page;

        private void LateUpdate()
        {
            if (page != menu.currentMenu)
            {
                page = menu.currentMenu;
                Report.Controls(menu.controls, page == 1 ? "opened" : "closed");
            }
            if (open == menu.gameObject.activeSelf) return;
            open = !open;
            Report.Options(menu, open ? "opened" : "closed");
        }
    }
}
