/*
 * Carries no fields, so its arrival alone is the signal. Create addresses it to a chosen group of
 * network targets, everyone by default.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class BG_ForceShowMinigame : Bolt.Event
{
    private BG_ForceShowMinigame(GlobalTargets targets) : base(targets)
    {
    }

    public static BG_ForceShowMinigame Create()
    {
        return new BG_ForceShowMinigame(GlobalTargets.Everyone);
    }

    public static BG_ForceShowMinigame Create(GlobalTargets targets)
    {
        return new BG_ForceShowMinigame(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        GlobalEventListener receiver = listener as GlobalEventListener;
        // Only GlobalEventListener receivers get OnEvent; the others are skipped.
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
