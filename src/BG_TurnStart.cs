/*
 * Carries one int, boardTurnIndex, to a chosen group of network targets. Create builds it,
 * addressed to everyone by default, and Dispatch hands it to listeners.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class BG_TurnStart : Bolt.Event
{
    public int boardTurnIndex { get; set; }

    private BG_TurnStart(GlobalTargets targets) : base(targets)
    {
    }

    public static BG_TurnStart Create()
    {
        return new BG_TurnStart(GlobalTargets.Everyone);
    }

    public static BG_TurnStart Create(GlobalTargets targets)
    {
        return new BG_TurnStart(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        GlobalEventListener receiver = listener as GlobalEventListener;
        // Only a GlobalEventListener receives OnEvent; other listeners are passed over.
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
