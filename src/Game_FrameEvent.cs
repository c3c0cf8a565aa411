/*
 * Carries a frame number and an event id, two ints, as one Bolt global event.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_FrameEvent : Bolt.Event
{
    public int frame { get; set; }
    public int eventId { get; set; }

    private Game_FrameEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Defaults to GlobalTargets.Everyone; fill frame and eventId before calling Send.
    /// </summary>
    public static Game_FrameEvent Create()
    {
        return new Game_FrameEvent(GlobalTargets.Everyone);
    }

    public static Game_FrameEvent Create(GlobalTargets targets)
    {
        return new Game_FrameEvent(targets);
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
