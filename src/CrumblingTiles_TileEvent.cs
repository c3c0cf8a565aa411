/*
 * Carries one crumble step of a floor block to peers: index picks the block, and numSteps is the
 * step it has reached; Create with no argument sends to everyone.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class CrumblingTiles_TileEvent : Bolt.Event
{
    public int index { get; set; }
    /// <summary>
    /// On receipt, a step not above the block's current count is ignored, so repeated steps do no
    /// harm.
    /// </summary>
    public int numSteps { get; set; }

    private CrumblingTiles_TileEvent(GlobalTargets targets) : base(targets)
    {
    }

    public static CrumblingTiles_TileEvent Create()
    {
        return new CrumblingTiles_TileEvent(GlobalTargets.Everyone);
    }

    public static CrumblingTiles_TileEvent Create(GlobalTargets targets)
    {
        return new CrumblingTiles_TileEvent(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        GlobalEventListener receiver = listener as GlobalEventListener;
        // Listeners of any other type receive nothing.
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
