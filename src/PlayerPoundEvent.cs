using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (no listener in src receives it).
/// </summary>
public class PlayerPoundEvent : Bolt.Event
{
    public int onlineIndex { get; set; }

    private PlayerPoundEvent(GlobalTargets targets) : base(targets)
    {
    }

    public static PlayerPoundEvent Create()
    {
        return new PlayerPoundEvent(GlobalTargets.Everyone);
    }

    public static PlayerPoundEvent Create(GlobalTargets targets)
    {
        return new PlayerPoundEvent(targets);
    }
}
