using System.Collections.Generic;
using System.IO;

namespace Host
{
    /// <summary>
    /// The start's settings: where the game keeps its files, how fast the loop ticks, and the input script.
    /// </summary>
    public sealed class HostOptions
    {
        // The folder for the profile save and PlayerPrefs.
        public string DataFolder = Path.Combine(Path.GetTempPath(), "goober-host");
        // Seconds of game time per frame; the loop runs as fast as the machine allows.
        public float FrameTime = 1f / 60f;
        // The run stops after this much game time even if the game has not quit.
        public float MaxSeconds = 3600f;
        // Timed button and axis presses per player (see InputScript).
        public string InputScript = string.Empty;
        // Print the game's log.
        public bool Verbose = true;
        // A scene no menu loads, played in place of the menu once the boot has registered the seats (see SceneStart).
        public string Scene;
        // Online play: this instance's Bolt port (NetworkManager.serverPort), the folder that stands in for the Photon
        // cloud's room list (the same for every instance that should see the others' rooms), and the Steam persona
        // name (Steam is signed in only when one is given).
        public int Port;
        public string Lobby;
        public string SteamName;
        // Seeds Unity's random numbers, so that a run plays the same way each time (0: unseeded).
        public int Seed;
        // The game language of a Steam client stood in for Steam (null: Steam is not running).
        public string SteamLanguage;
        // Gamepads connected at boot (ids 0..n-1), which Rewired assigns to players 0..n-1.
        public int Joysticks;
        // The developers' harness: NetworkManager.useBoltMenu and isTesting, and BoltMenu in the Boot scene in place of the
        // single-player start.
        public bool BoltMenu;

        public static HostOptions Parse(string[] args)
        {
            var o = new HostOptions();
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--data": o.DataFolder = value; i++; break;
                    case "--input": o.InputScript = Host.InputScript.Read(value); i++; break;
                    case "--frame": o.FrameTime = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); i++; break;
                    case "--max-seconds": o.MaxSeconds = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); i++; break;
                    case "--quiet": o.Verbose = false; break;
                    case "--scene": o.Scene = value; i++; break;
                    case "--port": o.Port = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture); i++; break;
                    case "--lobby": o.Lobby = value; i++; break;
                    case "--steam-name": o.SteamName = value; i++; break;
                    case "--seed": o.Seed = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture); i++; break;
                    case "--steam-language": o.SteamLanguage = value; i++; break;
                    case "--bolt-menu": o.BoltMenu = true; break;
                    case "--joysticks": o.Joysticks = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture); i++; break;
                    default: throw new System.ArgumentException("unknown option " + args[i]);
                }
            }
            return o;
        }
    }
}
