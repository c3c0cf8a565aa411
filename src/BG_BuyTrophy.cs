/*
 * Carries two ints, onlineIndex and tileIndex, to a chosen group of network targets. Create builds
 * it for everyone unless targets are given, and Dispatch delivers it to listeners.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class BG_BuyTrophy : Bolt.Event
{
    public int onlineIndex { get; set; }
    public int tileIndex { get; set; }

    private BG_BuyTrophy(GlobalTargets targets) : base(targets)
    {
    }

    public static BG_BuyTrophy Create()
    {
        return new BG_BuyTrophy(GlobalTargets.Everyone);
    }

    public static BG_BuyTrophy Create(GlobalTargets targets)
    {
        return new BG_BuyTrophy(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        GlobalEventListener receiver = listener as GlobalEventListener;
        // Calls the receiver's OnEvent overload for this event type.
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
