using System.Collections.Generic;

/// <summary>
/// Roll Call's manager, as far as the shared network code reaches it: the server sends a random
/// seed once every seat has attached, each peer confirms it for its local seats, and the round
/// starts when every seat has confirmed. It ends at its time limit; nothing in it scores.
/// </summary>
public class GameManager_RollCall : GameManagerBase
{
    public int seed;
    public System.Random rng;
    public bool sentSeed = false;
    public List<bool> waitingForResponse = new List<bool> { true, true, true, true };

    public override void Awake()
    {
        base.Awake();
        condition = AllReady;
    }

    public bool AllReady()
    {
        // Slots at or past totalPlayers are ignored, so empty seats never hold the start back.
        for (int i = 0; i < waitingForResponse.Count; i++)
        {
            if (waitingForResponse[i] && i < PlayerManager.instance.totalPlayers)
                return false;
        }
        return true;
    }

    public void ReceivedRandomSeed(int seed)
    {
        this.seed = seed;
        rng = new System.Random(seed);

        // Each peer confirms for its own local seats.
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

    public override void Update()
    {
        // Only the server picks the seed, once every seat has attached.
        if (numAttached == PlayerManager.instance.allPlayers && !sentSeed && BoltNetwork.isServer)
        {
            sentSeed = true;
            Game_SendRandomSeed evnt = Game_SendRandomSeed.Create();
            evnt.seed = new System.Random().Next(255);
            evnt.Send();
        }

        base.Update();

        if (!gameStarted)
            return;

        if (gameTime > timeLimit)
        {
            GameOver(scores);
            return;
        }

        UpdateScores();
    }

    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(UnityEngine.Mathf.Max(0, timeLimit - time));
    }
}
