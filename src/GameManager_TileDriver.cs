using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tile Driver's manager, as far as the shared network code and the tiles reach it: once every
/// seat is in, the server sends a random seed, every peer sets the tiles' pictures from it and
/// confirms for its local seats, and the round starts when all have; a tile that a car drives onto
/// turns to its next picture. The first commit holds no score rule for it, so every seat keeps 0.
/// </summary>
public class GameManager_TileDriver : GameManagerBase
{
    public bool sentSeed = false;
    public int seed = -1;
    public List<bool> waitingForResponse = new List<bool> { true, true, true, true };
    public List<TileDriversVFX> tiles = new List<TileDriversVFX>();

    public override void Awake()
    {
        base.Awake();

        condition = AllReady;
    }

    public bool AllReady()
    {
        for (int i = 0; i < waitingForResponse.Count; i++)
        {
            if (waitingForResponse[i] && i < PlayerManager.instance.totalPlayers)
                return false;
        }

        return true;
    }

    public override void Update()
    {
        if (numAttached == PlayerManager.instance.allPlayers && !sentSeed && BoltNetwork.isServer)
        {
            sentSeed = true;

            Game_SendRandomSeed evnt = Game_SendRandomSeed.Create();
            evnt.seed = new System.Random().Next(255);
            evnt.Send();
        }

        base.Update();

        UpdateScores();

        if (gameTime > timeLimit)
        {
            GameOver(scores);
        }
    }

    public void ReceivedRandomSeed(int seed)
    {
        this.seed = seed;
        System.Random rng = new System.Random(seed);
        foreach (TileDriversVFX tile in tiles)
        {
            tile.ChangeTo(rng.Next(0, 3));
        }

        for (int i = 0; i < 4; i++)
        {
            if (PlayerManager.instance.players[i].isLocal)
            {
                Game_ConfirmationEvent evnt = Game_ConfirmationEvent.Create();
                evnt.onlineIndex = i;
                evnt.Send();
            }
        }
    }

    public void ReceivedConfirmationEvent(int onlineIndex)
    {
        waitingForResponse[onlineIndex] = false;
    }

    /// <summary>
    /// The owner of the car whose body enters a "Tile" trigger sends that tile's index.
    /// </summary>
    public override void ProcessTriggerEnter(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerEnter(caller, other, id);

        NetworkedBubbleControllerBehaviour car = other.GetComponent<NetworkedBubbleControllerBehaviour>();
        if (id == "Tile" && car != null && car.entity.isOwner)
        {
            TileBrawl_TargetEvent ev = TileBrawl_TargetEvent.Create();
            ev.onlineIndex = car.onlineIndex;
            ev.tileNum = caller.GetComponent<TileDriversVFX>().tileIndex;
            ev.Send();
        }
    }

    public void ReceiveTileEvent(int onlineIndex, int tileNum)
    {
        tiles[tileNum].Change();
    }

    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
    }
}
