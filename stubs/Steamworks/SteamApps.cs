// Stand-in for Steamworks.SteamApps (Steamworks.NET): the app's Steam settings. No Steam client runs here; the host sets the game language a user would have picked in Steam.
namespace Steamworks
{
    public static class SteamApps
    {
        // The language the user picked for the game in Steam, as Steam names it ("english", "french", ...); empty unless the host sets it.
        public static string gameLanguage = string.Empty;

        public static string GetCurrentGameLanguage()
        {
            return gameLanguage;
        }
    }
}
