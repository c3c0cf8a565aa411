/*
 * Carries a gameID and four separate int fields, score1 to score4, rather than a list, so a sender
 * sets each of the four one by one.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_ScoreConfirmationEvent : Bolt.Event
{
    public int gameID { get; set; }
    public int score1 { get; set; }
    public int score2 { get; set; }
    public int score3 { get; set; }
    public int score4 { get; set; }

    private Game_ScoreConfirmationEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Defaults to GlobalTargets.Everyone; any score field left unset stays 0.
    /// </summary>
    public static Game_ScoreConfirmationEvent Create()
    {
        return new Game_ScoreConfirmationEvent(GlobalTargets.Everyone);
    }

    public static Game_ScoreConfirmationEvent Create(GlobalTargets targets)
    {
        return new Game_ScoreConfirmationEvent(targets);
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
