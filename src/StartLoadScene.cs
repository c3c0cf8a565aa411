using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class StartLoadScene : Bolt.Event
{
    /// <summary>
    /// Starts empty rather than null, so an event sent without a scene name still carries a string.
    /// </summary>
    public string scene { get; set; } = string.Empty;

    private StartLoadScene(GlobalTargets targets) : base(targets)
    {
    }

    public static StartLoadScene Create()
    {
        return new StartLoadScene(GlobalTargets.Everyone);
    }

    public static StartLoadScene Create(GlobalTargets targets)
    {
        return new StartLoadScene(targets);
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
