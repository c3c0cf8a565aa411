/*
 * A Bolt global event pairing a seat index with an integer score; Dispatch forwards it only to
 * GlobalEventListener listeners.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (NetworkCallbacks receives it).
/// </summary>
public class PlayerScoreEvent : Bolt.Event
{
    public int onlineIndex { get; set; }
    public int score { get; set; }

    private PlayerScoreEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Defaults to GlobalTargets.Everyone; the overload below lets the caller choose the targets.
    /// </summary>
    public static PlayerScoreEvent Create()
    {
        return new PlayerScoreEvent(GlobalTargets.Everyone);
    }

    public static PlayerScoreEvent Create(GlobalTargets targets)
    {
        return new PlayerScoreEvent(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // Other listeners get no call.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
