/*
 * Carries one int, index, with no seat field, as a Bolt global event sent to all peers unless
 * Create is given targets.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_EnableZombie : Bolt.Event
{
    public int index { get; set; }

    /// <summary>
    /// Private, so the targets are always set through one of the Create overloads.
    /// </summary>
    private Game_EnableZombie(GlobalTargets targets) : base(targets)
    {
    }

    public static Game_EnableZombie Create()
    {
        return new Game_EnableZombie(GlobalTargets.Everyone);
    }

    public static Game_EnableZombie Create(GlobalTargets targets)
    {
        return new Game_EnableZombie(targets);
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
