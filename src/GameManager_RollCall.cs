using System.Collections.Generic;

/// <summary>
/// Roll Call's manager, as far as the shared network code reaches it: it takes the server's random
/// seed and records which seats have confirmed.
/// </summary>
public class GameManager_RollCall : GameManagerBase
{
    public int seed;
    public System.Random rng;
    public List<bool> waitingForResponse = new List<bool> { true, true, true, true };

    public void ReceivedRandomSeed(int seed)
    {
        this.seed = seed;
        rng = new System.Random(seed);
    }

    public void ReceivedConfirmationEvent(int onlineIndex)
    {
        waitingForResponse[onlineIndex] = false;
    }
}
