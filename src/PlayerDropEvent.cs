/*
 * A Bolt global event holding one seat's onlineIndex; the private constructor leaves the two
 * Create methods as the only way to make it, and Dispatch delivers it.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (NetworkedGooberEvents receives it).
/// </summary>
public class PlayerDropEvent : Bolt.Event
{
    public int onlineIndex { get; set; }

    private PlayerDropEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Without a target argument the event goes to GlobalTargets.Everyone.
    /// </summary>
    public static PlayerDropEvent Create()
    {
        return new PlayerDropEvent(GlobalTargets.Everyone);
    }

    public static PlayerDropEvent Create(GlobalTargets targets)
    {
        return new PlayerDropEvent(targets);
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
