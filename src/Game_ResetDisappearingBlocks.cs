/*
 * Has no fields: its arrival alone is the message, so each receiver acts on the event type.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_ResetDisappearingBlocks : Bolt.Event
{
    private Game_ResetDisappearingBlocks(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Nothing to fill in, so Create followed by Send is the whole use; it reaches everyone by
    /// default.
    /// </summary>
    public static Game_ResetDisappearingBlocks Create()
    {
        return new Game_ResetDisappearingBlocks(GlobalTargets.Everyone);
    }

    public static Game_ResetDisappearingBlocks Create(GlobalTargets targets)
    {
        return new Game_ResetDisappearingBlocks(targets);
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
