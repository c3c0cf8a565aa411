/*
 * Carries one float, serverFrame, to a chosen group of network targets. The private constructor
 * leaves the two Create overloads as the only way to build it, and Dispatch hands it to listeners.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Adventure_SendWhaleServerFrame : Bolt.Event
{
    public float serverFrame { get; set; }

    private Adventure_SendWhaleServerFrame(GlobalTargets targets) : base(targets)
    {
    }

    public static Adventure_SendWhaleServerFrame Create()
    {
        // With no argument the event is addressed to every target.
        return new Adventure_SendWhaleServerFrame(GlobalTargets.Everyone);
    }

    public static Adventure_SendWhaleServerFrame Create(GlobalTargets targets)
    {
        return new Adventure_SendWhaleServerFrame(targets);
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
