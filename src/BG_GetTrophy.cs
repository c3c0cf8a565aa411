/*
 * Carries one int, onlineIndex, to a chosen group of network targets. Create builds it, addressed
 * to everyone by default, and Dispatch passes it on.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class BG_GetTrophy : Bolt.Event
{
    public int onlineIndex { get; set; }

    private BG_GetTrophy(GlobalTargets targets) : base(targets)
    {
    }

    public static BG_GetTrophy Create()
    {
        return new BG_GetTrophy(GlobalTargets.Everyone);
    }

    public static BG_GetTrophy Create(GlobalTargets targets)
    {
        return new BG_GetTrophy(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // Any other listener type fails the cast and is passed over.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
