/*
 * Pairs a seat index with an int input value in one Bolt global event, sent to everyone by
 * default.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_EatingInput : Bolt.Event
{
    public int onlineIndex { get; set; }
    public int input { get; set; }

    private Game_EatingInput(GlobalTargets targets) : base(targets)
    {
    }

    public static Game_EatingInput Create()
    {
        return new Game_EatingInput(GlobalTargets.Everyone);
    }

    public static Game_EatingInput Create(GlobalTargets targets)
    {
        return new Game_EatingInput(targets);
    }

    /// <summary>
    /// Called for each listener; only a GlobalEventListener gets the OnEvent call for this type,
    /// and any other is skipped.
    /// </summary>
    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
