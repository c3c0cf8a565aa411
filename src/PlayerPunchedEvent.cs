/*
 * A Bolt global event with two integers, onlineIndex and puncher; only Create can build it, since
 * its constructor is private.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (NetworkedGooberEvents receives it).
/// </summary>
public class PlayerPunchedEvent : Bolt.Event
{
    public int onlineIndex { get; set; }
    public int puncher { get; set; }

    private PlayerPunchedEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Everyone is the default target set.
    /// </summary>
    public static PlayerPunchedEvent Create()
    {
        return new PlayerPunchedEvent(GlobalTargets.Everyone);
    }

    public static PlayerPunchedEvent Create(GlobalTargets targets)
    {
        return new PlayerPunchedEvent(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // OnEvent runs only when the listener is a GlobalEventListener.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
