/*
 * Carries one int, onlineIndex, to a chosen group of network targets. The private constructor
 * leaves Create as the only way to build it.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class BG_IntroDone : Bolt.Event
{
    public int onlineIndex { get; set; }

    private BG_IntroDone(GlobalTargets targets) : base(targets)
    {
    }

    public static BG_IntroDone Create()
    {
        return new BG_IntroDone(GlobalTargets.Everyone);
    }

    public static BG_IntroDone Create(GlobalTargets targets)
    {
        return new BG_IntroDone(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // Listeners that are not a GlobalEventListener get nothing.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
