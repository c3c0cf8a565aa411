using System.Collections.Generic;

/// <summary>
/// Twisted System's manager, as far as the shared network code reaches it: it takes the server's
/// random seed, records which seats have confirmed, and plays a seat's horn at its car.
/// </summary>
public class GameManager_TwistedSystem : GameManagerBase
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

    public void RecieveSFXEvent(int onlineIndex)
    {
        if (characters[onlineIndex] != null)
        {
            AudioManager.instance.PlayCarAlarmFake3D(characters[onlineIndex].transform);
        }
    }
}
