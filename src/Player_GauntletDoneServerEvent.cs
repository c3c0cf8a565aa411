/*
 * A Bolt global event with one seat index, separate from Player_GauntletDoneEvent though it holds
 * the same field.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Player_GauntletDoneServerEvent : Bolt.Event
{
    public int onlineIndex { get; set; }

    private Player_GauntletDoneServerEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// The no-argument Create targets GlobalTargets.Everyone; the other takes the caller's targets.
    /// </summary>
    public static Player_GauntletDoneServerEvent Create()
    {
        return new Player_GauntletDoneServerEvent(GlobalTargets.Everyone);
    }

    public static Player_GauntletDoneServerEvent Create(GlobalTargets targets)
    {
        return new Player_GauntletDoneServerEvent(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // Listeners that are not GlobalEventListener receive nothing.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
