// Stand-in for UnityEngine.Application (Unity engine): the log event, the data folder, the platform, the frame-rate target, the loaded scene's name and Quit.
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

        // Where the game's files live (the profile save, PlayerPrefs). The host sets it; by default a folder under the user's temp folder.
        public static string dataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");

        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
                return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        // The frame rate the game asks for (-1: the platform's default); the host may pace RunFrame by it.
        public static int targetFrameRate { get; set; } = -1;

        // Scene loads here complete in one step, so the priority is only kept.
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        public static string loadedLevelName { get { return SceneManager.GetActiveScene().name; } }

        // Raised by Quit; the host stops running frames when it hears it.
        public static event Action quitting;

        public static void Quit() { quitting?.Invoke(); }
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer }

    public enum ThreadPriority { Low, BelowNormal, Normal, High }
}
