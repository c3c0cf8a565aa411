/*
 * Carries only a seat index, onlineIndex, as a Bolt global event.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_TriggerAction : Bolt.Event
{
    public int onlineIndex { get; set; }

    private Game_TriggerAction(GlobalTargets targets) : base(targets)
    {
    }

    public static Game_TriggerAction Create()
    {
        return new Game_TriggerAction(GlobalTargets.Everyone);
    }

    /// <summary>
    /// Pass targets to limit which peers are told of the action; the other overload tells everyone.
    /// </summary>
    public static Game_TriggerAction Create(GlobalTargets targets)
    {
        return new Game_TriggerAction(targets);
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
