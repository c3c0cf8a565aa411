/*
 * A Bolt global event holding a seat index and an integer prediction, delivered by Dispatch to
 * GlobalEventListener subclasses only.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (NetworkedGooberEvents receives it).
/// </summary>
public class PlayerPickupRequestEvent : Bolt.Event
{
    public int onlineIndex { get; set; }
    public int prediction { get; set; }

    private PlayerPickupRequestEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// This overload fixes the targets to GlobalTargets.Everyone; the next one takes them from the
    /// caller.
    /// </summary>
    public static PlayerPickupRequestEvent Create()
    {
        return new PlayerPickupRequestEvent(GlobalTargets.Everyone);
    }

    public static PlayerPickupRequestEvent Create(GlobalTargets targets)
    {
        return new PlayerPickupRequestEvent(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // Any other listener gets no call.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
