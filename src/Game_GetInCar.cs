/*
 * Pairs a car's BoltEntity with a seat index; Game_GetOutCar and Game_CarRequest hold the same
 * fields, but each is a separate type with its own OnEvent overload.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_GetInCar : Bolt.Event
{
    public BoltEntity entity { get; set; }
    public int onlineIndex { get; set; }

    private Game_GetInCar(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Addresses everyone unless the targets overload is used.
    /// </summary>
    public static Game_GetInCar Create()
    {
        return new Game_GetInCar(GlobalTargets.Everyone);
    }

    public static Game_GetInCar Create(GlobalTargets targets)
    {
        return new Game_GetInCar(targets);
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
