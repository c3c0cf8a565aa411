// Stand-in for SteamManager (the Steamworks.NET sample script): tells whether the Steam API started. Steam is a sign-in
// service not rebuilt here: the user counts as signed in when the host names a persona (personaName), else Steam is not running.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    // The signed-in user's persona name, set by the host; null when Steam is not running.
    public static string personaName;

    // True when a persona is signed in; false sends every caller down its non-Steam path.
    public static bool Initialized
    {
        get { return personaName != null; }
    }
}
