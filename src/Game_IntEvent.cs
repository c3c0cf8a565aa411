/*
 * Carries one int, intValue, as a Bolt global event with no other fields.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_IntEvent : Bolt.Event
{
    public int intValue { get; set; }

    private Game_IntEvent(GlobalTargets targets) : base(targets)
    {
    }

    public static Game_IntEvent Create()
    {
        // Returns a new event on each call; set intValue, then Send it to everyone.
        return new Game_IntEvent(GlobalTargets.Everyone);
    }

    public static Game_IntEvent Create(GlobalTargets targets)
    {
        return new Game_IntEvent(targets);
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
