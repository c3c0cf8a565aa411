/*
 * Pairs a seat index with a BoltEntity reference named entityID in one Bolt global event.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_UnderwaterPickup : Bolt.Event
{
    public int onlineIndex { get; set; }
    public BoltEntity entityID { get; set; }

    private Game_UnderwaterPickup(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Sent to everyone unless targets are given.
    /// </summary>
    public static Game_UnderwaterPickup Create()
    {
        return new Game_UnderwaterPickup(GlobalTargets.Everyone);
    }

    public static Game_UnderwaterPickup Create(GlobalTargets targets)
    {
        return new Game_UnderwaterPickup(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // Only a GlobalEventListener receives the OnEvent call.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
