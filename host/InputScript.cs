using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rewired;

namespace Host
{
    /// <summary>
    /// Timed presses fed to the players through Rewired. One line each: "time player action value", where time is in
    /// seconds from boot (or "+seconds" after the previous line), player 0-3, the Rewired action with '_' for spaces
    /// ("A", "Left_Stick_X"), and the value: 1/0 for a button down/up, -1..1 for a stick axis. Without a value a button
    /// is tapped for a tenth of a second. A time "start-end/every" repeats the line. "#" starts a comment. A line
    /// "include file" stands for that file's lines (its path taken from the including file's folder). In place of the
    /// player, "key" presses a key (its KeyCode name, e.g. "J"), "mouse" a mouse element ("Left_Mouse_Button",
    /// "Mouse_Horizontal") and "joystickN" an element of the joystick with id N ("Right_Shoulder", "Left_Stick_X"), as a
    /// user presses the devices a player's controller maps read (Return also types a line end). "type" in place of the
    /// player types the text that follows ('_' for a space) on the keyboard, or, with a field's name after it, clicks the
    /// input field of that name and types the text into it. "gui" in place of the player clicks the IMGUI button with that
    /// label ("gui Start_Server") in the frame's OnGUI.
    /// </summary>
    public sealed class InputScript
    {
        private List<(float time, string player, string action, float value, string field)> steps = new List<(float, string, string, float, string)>();
        private int next;

        public InputScript(string text)
        {
            float last = 0f;
            foreach (string raw in (text ?? string.Empty).Split('\n'))
            {
                string line = raw.Split('#')[0].Trim();
                if (line.Length == 0) continue;
                string[] parts = line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
                string player = parts[1];
                string action = parts[2].Replace('_', ' ');
                string[] range = parts[0].TrimStart('+').Split('-', '/');
                float time = float.Parse(range[0], CultureInfo.InvariantCulture) + (parts[0].StartsWith("+") ? last : 0f);
                float end = range.Length == 3 ? float.Parse(range[1], CultureInfo.InvariantCulture) : time;
                float every = range.Length == 3 ? float.Parse(range[2], CultureInfo.InvariantCulture) : 1f;
                for (float t = time; t <= end; t += every)
                {
                    if (player == "type" || player == "gui")
                    {
                        steps.Add((t, player, action, 0f, parts.Length > 3 ? parts[3] : null));
                    }
                    else if (parts.Length > 3)
                    {
                        steps.Add((t, player, action, float.Parse(parts[3], CultureInfo.InvariantCulture), null));
                    }
                    else
                    {
                        steps.Add((t, player, action, 1f, null));
                        steps.Add((t + 0.1f, player, action, 0f, null));
                    }
                }
                last = time;
            }
            steps = steps.OrderBy(s => s.time).ToList();
        }

        // A script file's text with its includes in their place.
        public static string Read(string path)
        {
            var text = new System.Text.StringBuilder();
            foreach (string line in System.IO.File.ReadAllLines(path))
            {
                string[] parts = line.Split('#')[0].Trim().Split((char[])null, 2, System.StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2 && parts[0] == "include")
                    text.Append(Read(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), parts[1].Trim())));
                else
                    text.AppendLine(line);
            }
            return text.ToString();
        }

        // Applies every step whose time has come.
        public void Apply(float now)
        {
            while (next < steps.Count && steps[next].time <= now)
            {
                var s = steps[next++];
                if (s.player == "key")
                {
                    var key = (UnityEngine.KeyCode)System.Enum.Parse(typeof(UnityEngine.KeyCode), s.action);
                    UnityEngine.Input.SetKey(key, s.value > 0.5f);
                    if (key == UnityEngine.KeyCode.Return && s.value > 0.5f) UnityEngine.Input.TypeText("\r");
                }
                else if (s.player == "type" && s.field != null) UnityEngine.Object.FindObjectsOfType<TMPro.TMP_InputField>().First(f => f.name == s.field).text = s.action;
                else if (s.player == "type") UnityEngine.Input.TypeText(s.action);
                else if (s.player == "gui") UnityEngine.GUILayout.clicked = s.action;
                else if (s.player == "mouse") ReInput.controllers.Mouse.SetElement(s.action, s.value);
                else if (s.player.StartsWith("joystick")) ReInput.controllers.GetJoystick(int.Parse(s.player.Substring(8), CultureInfo.InvariantCulture)).SetElement(s.action, s.value);
                else
                {
                    Player player = ReInput.players.GetPlayer(int.Parse(s.player, CultureInfo.InvariantCulture));
                    if (s.action.Contains("Stick")) player.SetAxis(s.action, s.value);
                    else player.SetButton(s.action, s.value > 0.5f);
                }
            }
        }
    }
}
