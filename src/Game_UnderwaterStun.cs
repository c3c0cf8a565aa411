/*
 * Pairs a seat index with a BoltEntity reference named entityID in one Bolt global event.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_UnderwaterStun : Bolt.Event
{
    public int onlineIndex { get; set; }
    public BoltEntity entityID { get; set; }

    private Game_UnderwaterStun(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Defaults to GlobalTargets.Everyone; set both fields before Send.
    /// </summary>
    public static Game_UnderwaterStun Create()
    {
        return new Game_UnderwaterStun(GlobalTargets.Everyone);
    }

    public static Game_UnderwaterStun Create(GlobalTargets targets)
    {
        return new Game_UnderwaterStun(targets);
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
