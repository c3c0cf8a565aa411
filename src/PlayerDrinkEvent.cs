/*
 * A Bolt global event carrying one seat index, created through Create and delivered by Dispatch.
 */
using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class PlayerDrinkEvent : Bolt.Event
{
    public int onlineIndex { get; set; }

    private PlayerDrinkEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Targets default to GlobalTargets.Everyone here; pass a GlobalTargets value to the overload
    /// below to narrow them.
    /// </summary>
    public static PlayerDrinkEvent Create()
    {
        return new PlayerDrinkEvent(GlobalTargets.Everyone);
    }

    public static PlayerDrinkEvent Create(GlobalTargets targets)
    {
        return new PlayerDrinkEvent(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // Listeners of any other type are skipped.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
