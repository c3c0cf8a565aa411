using System.Collections.Generic;

/// <summary>
/// Tile Driver's manager, as far as the shared network code reaches it: it takes the server's random
/// seed, records which seats have confirmed, and a tile a goober drives over turns to its next
/// picture and scores for that seat.
/// </summary>
public class GameManager_TileDriver : GameManagerBase
{
    public int seed;
    public System.Random rng;
    public List<bool> waitingForResponse = new List<bool> { true, true, true, true };
    public List<TileDriversVFX> tiles = new List<TileDriversVFX>();
    public int pointsPerTile = 10;

    public void ReceivedRandomSeed(int seed)
    {
        this.seed = seed;
        rng = new System.Random(seed);
    }

    public void ReceivedConfirmationEvent(int onlineIndex)
    {
        waitingForResponse[onlineIndex] = false;
    }

    public void ReceiveTileEvent(int onlineIndex, int tileNum)
    {
        if (tileNum < 0 || tileNum >= tiles.Count)
        {
            return;
        }
        tiles[tileNum].Change();
        AddScore(onlineIndex, pointsPerTile);
    }
}
