/*
 * Carries one int, sfx, to a chosen group of network targets. Create is the only way to build one
 * because the constructor is private, and Dispatch routes the event to listeners.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Adventure_HouseVoice : Bolt.Event
{
    public int sfx { get; set; }

    private Adventure_HouseVoice(GlobalTargets targets) : base(targets)
    {
    }

    public static Adventure_HouseVoice Create()
    {
        return new Adventure_HouseVoice(GlobalTargets.Everyone);
    }

    public static Adventure_HouseVoice Create(GlobalTargets targets)
    {
        return new Adventure_HouseVoice(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        GlobalEventListener receiver = listener as GlobalEventListener;
        // Listeners of any other kind fail the cast and are skipped without error.
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
