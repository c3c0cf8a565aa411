// Stand-in for UnityEngine.Application (Unity engine): the log event and the data folder.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

        // Where the game's files live (the profile save, PlayerPrefs). The host sets it; by default a folder under the user's temp folder.
        public static string dataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");
    }
}
