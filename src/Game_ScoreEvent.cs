/*
 * Pairs a seat index with one int score in a Bolt global event.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_ScoreEvent : Bolt.Event
{
    public int onlineIndex { get; set; }
    public int score { get; set; }

    private Game_ScoreEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Defaults to GlobalTargets.Everyone; the score goes out as set, with no range check here.
    /// </summary>
    public static Game_ScoreEvent Create()
    {
        return new Game_ScoreEvent(GlobalTargets.Everyone);
    }

    public static Game_ScoreEvent Create(GlobalTargets targets)
    {
        return new Game_ScoreEvent(targets);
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
