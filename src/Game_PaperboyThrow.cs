/*
 * Carries a seat index and a bool direction in one Bolt global event.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_PaperboyThrow : Bolt.Event
{
    public int onlineIndex { get; set; }
    public bool direction { get; set; }

    private Game_PaperboyThrow(GlobalTargets targets) : base(targets)
    {
    }

    public static Game_PaperboyThrow Create()
    {
        return new Game_PaperboyThrow(GlobalTargets.Everyone);
    }

    /// <summary>
    /// Pass GlobalTargets here to send the throw to a subset of peers instead of everyone.
    /// </summary>
    public static Game_PaperboyThrow Create(GlobalTargets targets)
    {
        return new Game_PaperboyThrow(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // A listener that is not a GlobalEventListener is skipped.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
