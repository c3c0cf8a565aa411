/*
 * Carries no fields, so its arrival alone is the signal. Create addresses it to a chosen group of
 * network targets, everyone unless others are given.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class BG_TileEvent : Bolt.Event
{
    private BG_TileEvent(GlobalTargets targets) : base(targets)
    {
    }

    public static BG_TileEvent Create()
    {
        return new BG_TileEvent(GlobalTargets.Everyone);
    }

    public static BG_TileEvent Create(GlobalTargets targets)
    {
        return new BG_TileEvent(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        GlobalEventListener receiver = listener as GlobalEventListener;
        // Other listener kinds fail the cast and are skipped.
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
