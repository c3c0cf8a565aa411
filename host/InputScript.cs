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
    /// is tapped for a tenth of a second. The player "key" stands for the keyboard, its action a Unity KeyCode ("LeftShift").
    /// A time "start-end/every" repeats the line. "#" starts a comment. A line
    /// "include file" stands for that file's lines (its path taken from the including file's folder).
    /// </summary>
    public sealed class InputScript
    {
        private List<(float time, int player, string action, float value)> steps = new List<(float, int, string, float)>();
        private int next;

        public InputScript(string text)
        {
            float last = 0f;
            foreach (string raw in (text ?? string.Empty).Split('\n'))
            {
                string line = raw.Split('#')[0].Trim();
                if (line.Length == 0) continue;
                string[] parts = line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
                int player = parts[1] == "key" ? -1 : int.Parse(parts[1], CultureInfo.InvariantCulture);
                string action = parts[2].Replace('_', ' ');
                string[] range = parts[0].TrimStart('+').Split('-', '/');
                float time = float.Parse(range[0], CultureInfo.InvariantCulture) + (parts[0].StartsWith("+") ? last : 0f);
                float end = range.Length == 3 ? float.Parse(range[1], CultureInfo.InvariantCulture) : time;
                float every = range.Length == 3 ? float.Parse(range[2], CultureInfo.InvariantCulture) : 1f;
                for (float t = time; t <= end; t += every)
                {
                    if (parts.Length > 3)
                    {
                        steps.Add((t, player, action, float.Parse(parts[3], CultureInfo.InvariantCulture)));
                    }
                    else
                    {
                        steps.Add((t, player, action, 1f));
                        steps.Add((t + 0.1f, player, action, 0f));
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
                if (s.player < 0)
                {
                    UnityEngine.Input.SetKey((UnityEngine.KeyCode)System.Enum.Parse(typeof(UnityEngine.KeyCode), s.action), s.value > 0.5f);
                    continue;
                }
                Player player = ReInput.players.GetPlayer(s.player);
                if (s.action.Contains("Stick")) player.SetAxis(s.action, s.value);
                else player.SetButton(s.action, s.value > 0.5f);
            }
        }
    }
}
