/*
 * Carries a seat index, a gem flag and an index together as one Bolt global event, so all three
 * reach the targets chosen at Create at once.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_CutShrubEvent : Bolt.Event
{
    public int onlineIndex { get; set; }
    public bool hasGem { get; set; }
    public int index { get; set; }

    private Game_CutShrubEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// The parameterless overload defaults to GlobalTargets.Everyone; pass targets to narrow who
    /// receives it.
    /// </summary>
    public static Game_CutShrubEvent Create()
    {
        return new Game_CutShrubEvent(GlobalTargets.Everyone);
    }

    public static Game_CutShrubEvent Create(GlobalTargets targets)
    {
        return new Game_CutShrubEvent(targets);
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
