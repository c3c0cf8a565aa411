/*
 * Bolt global event carrying four flags, one per player slot from playerOne to playerFour, so a
 * single event can name any mix of the four slots at once.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class InitializePlayerDrink : Bolt.Event
{
    /// <summary>
    /// A slot beyond the fourth cannot be named, and flags left unset stay false.
    /// </summary>
    public bool playerOne { get; set; }
    public bool playerTwo { get; set; }
    public bool playerThree { get; set; }
    public bool playerFour { get; set; }

    private InitializePlayerDrink(GlobalTargets targets) : base(targets)
    {
    }

    public static InitializePlayerDrink Create()
    {
        return new InitializePlayerDrink(GlobalTargets.Everyone);
    }

    public static InitializePlayerDrink Create(GlobalTargets targets)
    {
        return new InitializePlayerDrink(targets);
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
