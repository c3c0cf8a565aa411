using System.Collections.Generic;

/// <summary>
/// Small helpers on lists and numbers used by menus, AI and minigames.
/// </summary>
public static class ListExtensions
{
    /// <summary>
    /// True when index addresses an element of the list.
    /// </summary>
    public static bool WithinRange<T>(this IList<T> list, int index)
    {
        return list != null && index >= 0 && index < list.Count;
    }

    /// <summary>
    /// Fisher-Yates shuffle in place, drawing from the given generator so a seeded generator gives
    /// the same order on every peer.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list, System.Random random)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    /// <summary>
    /// Maps value from the range from1..to1 onto from2..to2 without clamping, e.g. 50 in 0..200
    /// onto 0..1 gives 0.25.
    /// </summary>
    public static float Remap(this float value, float from1, float to1, float from2, float to2)
    {
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }
}
