/*
 * Carries three ints, onlineIndex, itemId and itemCost, to a chosen group of network targets.
 * Create builds it, addressed to everyone by default, and Dispatch passes it to listeners.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class BG_BuyItem : Bolt.Event
{
    public int onlineIndex { get; set; }
    public int itemId { get; set; }
    public int itemCost { get; set; }

    private BG_BuyItem(GlobalTargets targets) : base(targets)
    {
    }

    public static BG_BuyItem Create()
    {
        return new BG_BuyItem(GlobalTargets.Everyone);
    }

    public static BG_BuyItem Create(GlobalTargets targets)
    {
        return new BG_BuyItem(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        GlobalEventListener receiver = listener as GlobalEventListener;
        // Only GlobalEventListener receivers get the event; other listener types are ignored.
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
