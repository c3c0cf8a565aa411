/*
 * Sends one seat's onlineIndex as a Bolt global event, made only through Create because the
 * constructor is private.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (NetworkedGooberEvents receives it).
/// </summary>
public class PlayerJumpEvent : Bolt.Event
{
    public int onlineIndex { get; set; }

    private PlayerJumpEvent(GlobalTargets targets) : base(targets)
    {
    }

    public static PlayerJumpEvent Create()
    {
        return new PlayerJumpEvent(GlobalTargets.Everyone);
    }

    public static PlayerJumpEvent Create(GlobalTargets targets)
    {
        return new PlayerJumpEvent(targets);
    }

    /// <summary>
    /// A listener of any other type gets nothing: the cast gives null and the call is skipped.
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
