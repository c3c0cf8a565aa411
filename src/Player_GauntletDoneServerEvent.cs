using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (no listener in src receives it).
/// </summary>
public class Player_GauntletDoneServerEvent : Bolt.Event
{
    public int onlineIndex { get; set; }

    private Player_GauntletDoneServerEvent(GlobalTargets targets) : base(targets)
    {
    }

    public static Player_GauntletDoneServerEvent Create()
    {
        return new Player_GauntletDoneServerEvent(GlobalTargets.Everyone);
    }

    public static Player_GauntletDoneServerEvent Create(GlobalTargets targets)
    {
        return new Player_GauntletDoneServerEvent(targets);
    }
}
