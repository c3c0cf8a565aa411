/*
 * Carries one online slot index to the listeners picked by Create, every peer by default; Dispatch
 * passes itself to OnEvent on listeners that are GlobalEventListener and skips any other kind.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class BubbleBumper_Pickup : Bolt.Event
{
    public int onlineIndex { get; set; }

    private BubbleBumper_Pickup(GlobalTargets targets) : base(targets)
    {
    }

    public static BubbleBumper_Pickup Create()
    {
        return new BubbleBumper_Pickup(GlobalTargets.Everyone);
    }

    public static BubbleBumper_Pickup Create(GlobalTargets targets)
    {
        return new BubbleBumper_Pickup(targets);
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
