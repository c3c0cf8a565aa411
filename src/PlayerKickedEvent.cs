/*
 * A Bolt global event with two seat numbers, onlineIndex and puncher; Dispatch calls the
 * listener's OnEvent overload for this type.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (NetworkedGooberEvents receives it).
/// </summary>
public class PlayerKickedEvent : Bolt.Event
{
    public int onlineIndex { get; set; }
    public int puncher { get; set; }

    private PlayerKickedEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Addressed to GlobalTargets.Everyone by default.
    /// </summary>
    public static PlayerKickedEvent Create()
    {
        return new PlayerKickedEvent(GlobalTargets.Everyone);
    }

    public static PlayerKickedEvent Create(GlobalTargets targets)
    {
        return new PlayerKickedEvent(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // A listener of another base type receives nothing.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
