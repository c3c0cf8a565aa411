/*
 * Carries fifteen ints to a chosen group of network targets, grouped by prefix as t1id with t1d0
 * to t1d3, and likewise for t2 and t3. Create builds it and Dispatch hands it to listeners.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class BG_BonusTrophyData : Bolt.Event
{
    public int t1id { get; set; }
    public int t1d0 { get; set; }
    public int t1d1 { get; set; }
    public int t1d2 { get; set; }
    public int t1d3 { get; set; }
    public int t2id { get; set; }
    public int t2d0 { get; set; }
    public int t2d1 { get; set; }
    public int t2d2 { get; set; }
    public int t2d3 { get; set; }
    public int t3id { get; set; }
    public int t3d0 { get; set; }
    public int t3d1 { get; set; }
    public int t3d2 { get; set; }
    public int t3d3 { get; set; }

    /// <summary>
    /// This is private, so events are made only through Create.
    /// </summary>
    private BG_BonusTrophyData(GlobalTargets targets) : base(targets)
    {
    }

    public static BG_BonusTrophyData Create()
    {
        return new BG_BonusTrophyData(GlobalTargets.Everyone);
    }

    public static BG_BonusTrophyData Create(GlobalTargets targets)
    {
        return new BG_BonusTrophyData(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        GlobalEventListener receiver = listener as GlobalEventListener;
        // The cast yields null for any listener that is not a GlobalEventListener, and that
        // listener is passed over.
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
