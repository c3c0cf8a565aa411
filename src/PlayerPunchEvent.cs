/*
 * A Bolt global event carrying the onlineIndex of one seat; Create returns a new instance aimed at
 * Everyone or the given targets, and Dispatch forwards it.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (NetworkedGooberEvents receives it).
/// </summary>
public class PlayerPunchEvent : Bolt.Event
{
    public int onlineIndex { get; set; }

    private PlayerPunchEvent(GlobalTargets targets) : base(targets)
    {
    }

    public static PlayerPunchEvent Create()
    {
        return new PlayerPunchEvent(GlobalTargets.Everyone);
    }

    public static PlayerPunchEvent Create(GlobalTargets targets)
    {
        return new PlayerPunchEvent(targets);
    }

    /// <summary>
    /// Receivers that fail the GlobalEventListener cast are skipped without error.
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
