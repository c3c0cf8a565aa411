/*
 * Carries an online slot index and an item id to the listeners picked by Create, where the
 * parameterless overload targets everyone; Dispatch calls OnEvent only on listeners that are
 * GlobalEventListener and passes over any other kind.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class BG_UseItem : Bolt.Event
{
    public int onlineIndex { get; set; }
    public int itemID { get; set; }

    private BG_UseItem(GlobalTargets targets) : base(targets)
    {
    }

    public static BG_UseItem Create()
    {
        return new BG_UseItem(GlobalTargets.Everyone);
    }

    public static BG_UseItem Create(GlobalTargets targets)
    {
        return new BG_UseItem(targets);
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
