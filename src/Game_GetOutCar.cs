/*
 * Holds the same BoltEntity and seat index as Game_GetInCar but dispatches to its own OnEvent
 * overload, so listeners tell entering and leaving apart by type alone.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_GetOutCar : Bolt.Event
{
    public BoltEntity entity { get; set; }
    public int onlineIndex { get; set; }

    private Game_GetOutCar(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Targets everyone by default; set both fields before Send.
    /// </summary>
    public static Game_GetOutCar Create()
    {
        return new Game_GetOutCar(GlobalTargets.Everyone);
    }

    public static Game_GetOutCar Create(GlobalTargets targets)
    {
        return new Game_GetOutCar(targets);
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
