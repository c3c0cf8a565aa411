/*
 * Carries one int, frameExpire, as a Bolt global event.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_RaceTimerFrame : Bolt.Event
{
    public int frameExpire { get; set; }

    private Game_RaceTimerFrame(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Defaults to GlobalTargets.Everyone; the frame value is carried as set, with no check here.
    /// </summary>
    public static Game_RaceTimerFrame Create()
    {
        return new Game_RaceTimerFrame(GlobalTargets.Everyone);
    }

    public static Game_RaceTimerFrame Create(GlobalTargets targets)
    {
        return new Game_RaceTimerFrame(targets);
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
