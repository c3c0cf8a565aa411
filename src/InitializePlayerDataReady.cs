/*
 * Bolt global event carrying only an onlineIndex, in the same shape as
 * InitializePlayerDataUnready.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class InitializePlayerDataReady : Bolt.Event
{
    public int onlineIndex { get; set; }

    private InitializePlayerDataReady(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Without an argument the event targets GlobalTargets.Everyone; the other overload takes any
    /// target set, and the private constructor makes these two the only way in.
    /// </summary>
    public static InitializePlayerDataReady Create()
    {
        return new InitializePlayerDataReady(GlobalTargets.Everyone);
    }

    public static InitializePlayerDataReady Create(GlobalTargets targets)
    {
        return new InitializePlayerDataReady(targets);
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
