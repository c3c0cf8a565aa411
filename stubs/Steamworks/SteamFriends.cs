// Stand-in for Steamworks.SteamFriends (Steamworks.NET): the local user's Steam profile. No Steam client runs here, so there is no name.
namespace Steamworks
{
    public static class SteamFriends
    {
        // The user's Steam display name; empty without a Steam client (callers check SteamManager.Initialized and treat "" as none).
        public static string GetPersonaName()
        {
            return string.Empty;
        }
    }
}
