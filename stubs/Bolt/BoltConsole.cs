// Stand-in for BoltConsole (Photon Bolt): Bolt's in-game console; its lines go to the log.
using UnityEngine;

public static class BoltConsole
{
    public static void Write(string line)
    {
        Debug.Log(line);
    }
}
