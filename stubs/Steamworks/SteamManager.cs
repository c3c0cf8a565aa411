// Stand-in for SteamManager (the Steamworks.NET sample script): tells whether the Steam API started. Steam is a sign-in
// service not rebuilt here; the host stands in a running client, the user signed in, only when told the user's Steam game
// language (--steam-language) or persona name (--steam-name).
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    // The signed-in user's persona name, set by the host; null without one.
    public static string personaName;

    // False unless the host stands in a Steam client: then callers take their Steam path.
    public static bool Initialized { get; set; }
}
