/*
 * A Bolt global event with a seat index and an objectIndex, which Dispatch passes to
 * GlobalEventListener.OnEvent.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (NetworkedGooberEvents receives it).
/// </summary>
public class PlayerPickupEvent : Bolt.Event
{
    public int onlineIndex { get; set; }
    public int objectIndex { get; set; }

    private PlayerPickupEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// The parameterless Create addresses GlobalTargets.Everyone; the private constructor leaves
    /// these two methods as the only way to build one.
    /// </summary>
    public static PlayerPickupEvent Create()
    {
        return new PlayerPickupEvent(GlobalTargets.Everyone);
    }

    public static PlayerPickupEvent Create(GlobalTargets targets)
    {
        return new PlayerPickupEvent(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // Others are ignored.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
