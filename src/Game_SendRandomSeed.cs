/*
 * Carries one int seed; the Tile Driver and Twisted System servers send it once from
 * System.Random.Next(255), giving 0 to 254, and each peer seeds its own System.Random from it.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_SendRandomSeed : Bolt.Event
{
    public int seed { get; set; }

    private Game_SendRandomSeed(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// The managers use this overload, so every peer receives the same seed.
    /// </summary>
    public static Game_SendRandomSeed Create()
    {
        return new Game_SendRandomSeed(GlobalTargets.Everyone);
    }

    public static Game_SendRandomSeed Create(GlobalTargets targets)
    {
        return new Game_SendRandomSeed(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
