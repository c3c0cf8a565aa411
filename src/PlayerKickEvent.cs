using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (no listener in src receives it).
/// </summary>
public class PlayerKickEvent : Bolt.Event
{
    public int onlineIndex { get; set; }

    private PlayerKickEvent(GlobalTargets targets) : base(targets)
    {
    }

    public static PlayerKickEvent Create()
    {
        return new PlayerKickEvent(GlobalTargets.Everyone);
    }

    public static PlayerKickEvent Create(GlobalTargets targets)
    {
        return new PlayerKickEvent(targets);
    }
}
