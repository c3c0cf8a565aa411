// Stand-in for Steamworks.SteamApps (Steamworks.NET): the app's Steam settings. No Steam client runs here, so no language is set.
namespace Steamworks
{
    public static class SteamApps
    {
        // The language the user picked for the game in Steam; empty without a Steam client (callers check SteamManager.Initialized first).
        public static string GetCurrentGameLanguage()
        {
            return string.Empty;
        }
    }
}
