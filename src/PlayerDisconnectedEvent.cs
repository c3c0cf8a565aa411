/*
 * A Bolt global event whose only payload is a seat index; since the constructor is private,
 * instances come from the two Create methods.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class PlayerDisconnectedEvent : Bolt.Event
{
    public int onlineIndex { get; set; }

    private PlayerDisconnectedEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Defaults the targets to GlobalTargets.Everyone.
    /// </summary>
    public static PlayerDisconnectedEvent Create()
    {
        return new PlayerDisconnectedEvent(GlobalTargets.Everyone);
    }

    public static PlayerDisconnectedEvent Create(GlobalTargets targets)
    {
        return new PlayerDisconnectedEvent(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // Only GlobalEventListener subclasses get OnEvent.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
