/*
 * Carries three ints, onlineIndex, tileIndex and nextTileIndex, to a chosen group of network
 * targets. The two Create overloads are the only way to build it, as the constructor is private.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class BG_BuyPizza : Bolt.Event
{
    public int onlineIndex { get; set; }
    public int tileIndex { get; set; }
    public int nextTileIndex { get; set; }

    private BG_BuyPizza(GlobalTargets targets) : base(targets)
    {
    }

    public static BG_BuyPizza Create()
    {
        return new BG_BuyPizza(GlobalTargets.Everyone);
    }

    public static BG_BuyPizza Create(GlobalTargets targets)
    {
        return new BG_BuyPizza(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // Other listener kinds fail the cast and are skipped.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
