/*
 * Carries the int scoreDelta with onlineIndex and two flags, isGameScore and playSFX, to a chosen
 * group of network targets. Create builds it and Dispatch passes it to listeners.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class BG_ScoreChange : Bolt.Event
{
    public int onlineIndex { get; set; }
    public int scoreDelta { get; set; }
    public bool isGameScore { get; set; }
    public bool playSFX { get; set; }

    private BG_ScoreChange(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// With no argument the event is addressed to everyone.
    /// </summary>
    public static BG_ScoreChange Create()
    {
        return new BG_ScoreChange(GlobalTargets.Everyone);
    }

    public static BG_ScoreChange Create(GlobalTargets targets)
    {
        return new BG_ScoreChange(targets);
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
