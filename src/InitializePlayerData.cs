/*
 * Bolt global event carrying one player's identity and looks: a Guid, local and online indices,
 * name, colour and three costume slots. The private constructor leaves Create as the only way to
 * make one, and Create with no argument targets everyone.
 */
using System;
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class InitializePlayerData : Bolt.Event
{
    public Guid guid { get; set; }
    public int localIndex { get; set; }
    public int onlineIndex { get; set; }
    /// <summary>
    /// Defaults to an empty string, so an unset name is never null.
    /// </summary>
    public string playerName { get; set; } = string.Empty;
    public int playerColor { get; set; }
    public int playerCostume0 { get; set; }
    public int playerCostume1 { get; set; }
    public int playerCostume2 { get; set; }

    private InitializePlayerData(GlobalTargets targets) : base(targets)
    {
    }

    public static InitializePlayerData Create()
    {
        return new InitializePlayerData(GlobalTargets.Everyone);
    }

    public static InitializePlayerData Create(GlobalTargets targets)
    {
        return new InitializePlayerData(targets);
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
