/*
 * A Bolt global event carrying just a seat index, built through Create because the constructor is
 * private.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Player_GauntletDoneEvent : Bolt.Event
{
    public int onlineIndex { get; set; }

    private Player_GauntletDoneEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Addresses GlobalTargets.Everyone.
    /// </summary>
    public static Player_GauntletDoneEvent Create()
    {
        return new Player_GauntletDoneEvent(GlobalTargets.Everyone);
    }

    public static Player_GauntletDoneEvent Create(GlobalTargets targets)
    {
        return new Player_GauntletDoneEvent(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // Dispatch calls OnEvent only on GlobalEventListener listeners; any other listener is
        // skipped.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
