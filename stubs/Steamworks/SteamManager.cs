// Stand-in for SteamManager (the Steamworks.NET sample script): tells whether the Steam API started. Steam is not here, so it never does.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    // False: no Steam client can be reached, so every caller takes its non-Steam path.
    public static bool Initialized
    {
        get { return false; }
    }
}
