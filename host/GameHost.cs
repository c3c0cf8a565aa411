using System;
using System.IO;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Does Unity's part: registers a builder for each scene the game loads and a template for each Bolt prefab, loads the
    /// first scene, and ticks the player loop at a fixed step, faster than real time, feeding the input script.
    /// </summary>
    public static class GameHost
    {
        public const string FirstScene = "Boot";

        public static HostOptions Options { get; private set; }
        // Seconds of game time since boot.
        public static float Now { get; private set; }
        public static bool Quit { get; private set; }

        private static InputScript input;

        public static void Boot(HostOptions options)
        {
            Options = options;
            PlayerLoop.Reset();
            Directory.CreateDirectory(options.DataFolder);
            Application.dataPath = options.DataFolder;
            PlayerPrefs.Reload();
            SteamManager.Initialized = options.SteamLanguage != null || options.SteamName != null;
            SteamManager.personaName = options.SteamName;
            Steamworks.SteamApps.gameLanguage = options.SteamLanguage ?? string.Empty;
            if (options.Seed != 0) UnityEngine.Random.InitState(options.Seed);
            UdpKit.PhotonPoller.roomFolder = options.Lobby ?? Path.Combine(Path.GetTempPath(), "goober-lobby");
            BoltLauncher.SetUdpPlatform(null);
            ReInput.Reset();
            for (int i = 0; i < options.Joysticks; i++) ReInput.controllers.AddJoystick("Gamepad " + (i + 1));
            Now = 0f;
            Quit = false;
            input = new InputScript(options.InputScript);
            Application.quitting -= OnQuit;
            Application.quitting += OnQuit;
            Report.Out = Report.Out ?? Console.Out;
            Console.SetOut(options.Verbose ? Report.Out : TextWriter.Null);
            Scenes.Register();
            Prefabs.Register();
            Report.Attach();
            if (!string.IsNullOrEmpty(options.Scene)) SceneStart.Begin(options.Scene);
            SceneManager.LoadScene(FirstScene);
        }

        public static void Step()
        {
            input.Apply(Now);
            PlayerLoop.RunFrame(Options.FrameTime);
            Now += Options.FrameTime;
        }

        // Runs frames until done() holds, the game quits or maxSeconds of game time pass; true when done() held.
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            float end = Now + maxSeconds;
            while (!done())
            {
                if (Quit || Now >= end) return false;
                Step();
            }
            return true;
        }

        private static void OnQuit() { Quit = true; }

        public static int Main(string[] args)
        {
            HostOptions options = HostOptions.Parse(args);
            Boot(options);
            RunUntil(() => false, options.MaxSeconds);
            Report.Summary();
            return 0;
        }
    }
}
