/*
 * Carries a single seat index, onlineIndex, as a Bolt global event to the targets picked at
 * Create.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_DropHeadEvent : Bolt.Event
{
    public int onlineIndex { get; set; }

    private Game_DropHeadEvent(GlobalTargets targets) : base(targets)
    {
    }

    public static Game_DropHeadEvent Create()
    {
        return new Game_DropHeadEvent(GlobalTargets.Everyone);
    }

    public static Game_DropHeadEvent Create(GlobalTargets targets)
    {
        return new Game_DropHeadEvent(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // The as-cast gives null for listeners of other types, which then get no call.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
