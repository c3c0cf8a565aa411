/*
 * Carries onlineIndex, battleGamePot and the flag playBattleGame to a chosen group of network
 * targets. Create builds it, addressed to everyone by default, and Dispatch hands it to listeners.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class BG_EndTurn : Bolt.Event
{
    public int onlineIndex { get; set; }
    public int battleGamePot { get; set; }
    public bool playBattleGame { get; set; }

    private BG_EndTurn(GlobalTargets targets) : base(targets)
    {
    }

    public static BG_EndTurn Create()
    {
        return new BG_EndTurn(GlobalTargets.Everyone);
    }

    public static BG_EndTurn Create(GlobalTargets targets)
    {
        return new BG_EndTurn(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        GlobalEventListener receiver = listener as GlobalEventListener;
        // A listener that is not a GlobalEventListener gets nothing.
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
