/*
 * Carries two ints, onlineIndex and delta, to a chosen group of network targets. Create builds it,
 * addressed to everyone by default, and Dispatch delivers it.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class BG_StealCoins : Bolt.Event
{
    public int onlineIndex { get; set; }
    public int delta { get; set; }

    private BG_StealCoins(GlobalTargets targets) : base(targets)
    {
    }

    public static BG_StealCoins Create()
    {
        return new BG_StealCoins(GlobalTargets.Everyone);
    }

    public static BG_StealCoins Create(GlobalTargets targets)
    {
        return new BG_StealCoins(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        GlobalEventListener receiver = listener as GlobalEventListener;
        // Calls OnEvent only on GlobalEventListener receivers; other listener kinds are ignored.
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
