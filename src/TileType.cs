/// <summary>
/// Kinds a board tile can be turned into during play (stored in GamesManager.boardGameTileChanges).
/// </summary>
public enum TileType
{
    BATTLE
}
