using UnityEngine;

/// <summary>
/// Logging facade used across the game; every line goes to the Unity log.
/// </summary>
public static class DLog
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    /// <summary>
    /// The colour only tints the line in the editor console, so the text is logged as is.
    /// </summary>
    public static void Log(string message, Color color)
    {
        Debug.Log(message);
    }
}
