/*
 * A Bolt global event whose sole payload is the onlineIndex of a seat; outside code builds it
 * through Create, and Dispatch passes it to listeners.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (NetworkedGooberEvents receives it).
/// </summary>
public class PlayerKickEvent : Bolt.Event
{
    public int onlineIndex { get; set; }

    private PlayerKickEvent(GlobalTargets targets) : base(targets)
    {
    }

    public static PlayerKickEvent Create()
    {
        return new PlayerKickEvent(GlobalTargets.Everyone);
    }

    /// <summary>
    /// The targets argument picks the receivers; the parameterless overload uses Everyone.
    /// </summary>
    public static PlayerKickEvent Create(GlobalTargets targets)
    {
        return new PlayerKickEvent(targets);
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
