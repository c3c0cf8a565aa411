// Stand-in for Steamworks.SteamFriends (Steamworks.NET): the local user's Steam profile, the persona the host signed in.
namespace Steamworks
{
    public static class SteamFriends
    {
        // The user's Steam display name; empty without a Steam client (callers check SteamManager.Initialized and treat "" as none).
        public static string GetPersonaName()
        {
            return SteamManager.personaName ?? string.Empty;
        }
    }
}
