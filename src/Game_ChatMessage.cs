/*
 * Carries a sender number and a text message as one Bolt global event, delivered to each receiving
 * GlobalEventListener's OnEvent.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_ChatMessage : Bolt.Event
{
    public int sender { get; set; }
    /// <summary>
    /// Starts as an empty string rather than null, so a message sent without setting msg still
    /// carries a value.
    /// </summary>
    public string msg { get; set; } = string.Empty;

    private Game_ChatMessage(GlobalTargets targets) : base(targets)
    {
    }

    public static Game_ChatMessage Create()
    {
        return new Game_ChatMessage(GlobalTargets.Everyone);
    }

    public static Game_ChatMessage Create(GlobalTargets targets)
    {
        return new Game_ChatMessage(targets);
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
