/*
 * Bolt global event carrying only an onlineIndex. It differs from InitializePlayerDataReady only
 * in type, so listeners tell the two apart by which OnEvent overload Dispatch calls.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class InitializePlayerDataUnready : Bolt.Event
{
    public int onlineIndex { get; set; }

    private InitializePlayerDataUnready(GlobalTargets targets) : base(targets)
    {
    }

    public static InitializePlayerDataUnready Create()
    {
        return new InitializePlayerDataUnready(GlobalTargets.Everyone);
    }

    public static InitializePlayerDataUnready Create(GlobalTargets targets)
    {
        return new InitializePlayerDataUnready(targets);
    }

    /// <summary>
    /// A listener of another base type receives nothing.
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
