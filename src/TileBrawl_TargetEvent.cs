/*
 * Bolt global event carrying an online index and a tile number. Create builds one for a target
 * group (Everyone when none is given), and Dispatch hands it to a receiving listener's OnEvent.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class TileBrawl_TargetEvent : Bolt.Event
{
    public int onlineIndex { get; set; }
    public int tileNum { get; set; }

    private TileBrawl_TargetEvent(GlobalTargets targets) : base(targets)
    {
    }

    public static TileBrawl_TargetEvent Create()
    {
        return new TileBrawl_TargetEvent(GlobalTargets.Everyone);
    }

    public static TileBrawl_TargetEvent Create(GlobalTargets targets)
    {
        return new TileBrawl_TargetEvent(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // A listener that is not a GlobalEventListener is skipped without error.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
