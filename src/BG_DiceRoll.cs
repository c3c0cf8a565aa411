/*
 * Carries two ints, onlineIndex and roll, to a chosen group of network targets. Create builds it
 * and Dispatch passes it to each GlobalEventListener.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class BG_DiceRoll : Bolt.Event
{
    public int onlineIndex { get; set; }
    public int roll { get; set; }

    private BG_DiceRoll(GlobalTargets targets) : base(targets)
    {
    }

    public static BG_DiceRoll Create()
    {
        // The parameterless overload addresses every target.
        return new BG_DiceRoll(GlobalTargets.Everyone);
    }

    public static BG_DiceRoll Create(GlobalTargets targets)
    {
        return new BG_DiceRoll(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        GlobalEventListener receiver = listener as GlobalEventListener;
        // Listeners that do not match are skipped.
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
