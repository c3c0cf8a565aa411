/*
 * Carries a car's BoltEntity and a seat index as one Bolt global event; Create picks the
 * receivers, Send goes out, and Dispatch hands the event to a GlobalEventListener's OnEvent
 * overload for this type.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_CarRequest : Bolt.Event
{
    public BoltEntity entity { get; set; }
    public int onlineIndex { get; set; }

    /// <summary>
    /// Private, so instances come only through the Create overloads.
    /// </summary>
    private Game_CarRequest(GlobalTargets targets) : base(targets)
    {
    }

    public static Game_CarRequest Create()
    {
        return new Game_CarRequest(GlobalTargets.Everyone);
    }

    public static Game_CarRequest Create(GlobalTargets targets)
    {
        return new Game_CarRequest(targets);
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
