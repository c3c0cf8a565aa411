using System;

/// <summary>
/// A trap placed on a board tile, kept in GamesManager so it survives scene reloads.
/// </summary>
[Serializable]
public class TrapData
{
    public TrapType type;
    public int owner;
}
