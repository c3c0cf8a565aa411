using Bolt;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (NetworkCallbacks hands it to the game manager).
/// </summary>
public class NInputStateEmpty : Bolt.Event
{
    public int onlineIndex { get; set; }

    private NInputStateEmpty(GlobalTargets targets) : base(targets)
    {
    }

    public static NInputStateEmpty Create()
    {
        return new NInputStateEmpty(GlobalTargets.Everyone);
    }

    public static NInputStateEmpty Create(GlobalTargets targets)
    {
        return new NInputStateEmpty(targets);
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
