/*
 * Bolt global event carrying one integer, index. Create with no argument targets
 * GlobalTargets.Everyone, and the private constructor allows no other way to build one.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class LavaBlocks_FallEvent : Bolt.Event
{
    public int index { get; set; }

    private LavaBlocks_FallEvent(GlobalTargets targets) : base(targets)
    {
    }

    public static LavaBlocks_FallEvent Create()
    {
        return new LavaBlocks_FallEvent(GlobalTargets.Everyone);
    }

    public static LavaBlocks_FallEvent Create(GlobalTargets targets)
    {
        return new LavaBlocks_FallEvent(targets);
    }

    /// <summary>
    /// Only GlobalEventListener receivers get its OnEvent overload.
    /// </summary>
    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
