/*
 * Names one seat by onlineIndex; after the seed arrives, the Twisted System and Tile Driver
 * managers send one for each local seat, and their ReceivedConfirmationEvent takes the same index
 * to clear that seat's waitingForResponse flag.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_ConfirmationEvent : Bolt.Event
{
    public int onlineIndex { get; set; }

    private Game_ConfirmationEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Defaults to GlobalTargets.Everyone, so every peer can clear the same flag.
    /// </summary>
    public static Game_ConfirmationEvent Create()
    {
        return new Game_ConfirmationEvent(GlobalTargets.Everyone);
    }

    public static Game_ConfirmationEvent Create(GlobalTargets targets)
    {
        return new Game_ConfirmationEvent(targets);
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
