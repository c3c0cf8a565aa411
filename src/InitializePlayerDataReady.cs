using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (no listener in src receives it).
/// </summary>
public class InitializePlayerDataReady : Bolt.Event
{
    public int onlineIndex { get; set; }

    private InitializePlayerDataReady(GlobalTargets targets) : base(targets)
    {
    }

    public static InitializePlayerDataReady Create()
    {
        return new InitializePlayerDataReady(GlobalTargets.Everyone);
    }

    public static InitializePlayerDataReady Create(GlobalTargets targets)
    {
        return new InitializePlayerDataReady(targets);
    }
}
