/*
 * Holds a seat's onlineIndex in a Bolt global event that outside code can only get from Create,
 * since the constructor is private.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (NetworkedGooberEvents receives it).
/// </summary>
public class PlayerPoundEvent : Bolt.Event
{
    public int onlineIndex { get; set; }

    private PlayerPoundEvent(GlobalTargets targets) : base(targets)
    {
    }

    public static PlayerPoundEvent Create()
    {
        return new PlayerPoundEvent(GlobalTargets.Everyone);
    }

    public static PlayerPoundEvent Create(GlobalTargets targets)
    {
        return new PlayerPoundEvent(targets);
    }

    /// <summary>
    /// Only GlobalEventListener receivers get OnEvent with this event; any other listener is passed
    /// over.
    /// </summary>
    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
