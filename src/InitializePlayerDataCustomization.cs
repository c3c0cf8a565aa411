/*
 * Bolt global event carrying the looks of the player at onlineIndex: name, colour and three
 * costume slots. These are the same fields as InitializePlayerData without the Guid and the local
 * index.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class InitializePlayerDataCustomization : Bolt.Event
{
    public int onlineIndex { get; set; }
    public string playerName { get; set; } = string.Empty;
    public int playerColor { get; set; }
    public int playerCostume0 { get; set; }
    public int playerCostume1 { get; set; }
    public int playerCostume2 { get; set; }

    private InitializePlayerDataCustomization(GlobalTargets targets) : base(targets)
    {
    }

    public static InitializePlayerDataCustomization Create()
    {
        return new InitializePlayerDataCustomization(GlobalTargets.Everyone);
    }

    public static InitializePlayerDataCustomization Create(GlobalTargets targets)
    {
        return new InitializePlayerDataCustomization(targets);
    }

    /// <summary>
    /// Listeners that are not a GlobalEventListener are skipped; the others get the OnEvent
    /// overload for this event type.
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
