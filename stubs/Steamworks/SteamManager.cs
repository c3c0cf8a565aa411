// Stand-in for SteamManager (the Steamworks.NET sample script): tells whether the Steam API started. Steam is not here; the host stands in a running client only when told the user's Steam game language (its --steam-language option).
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    // False unless the host stands in a Steam client: then callers take their Steam path.
    public static bool Initialized { get; set; }
}
