using Bolt;
using UnityEngine;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (NetworkCallbacks hands it to the game manager).
/// </summary>
public class NInputState : Bolt.Event
{
    public int onlineIndex { get; set; }
    public Vector2 movement { get; set; }

    private NInputState(GlobalTargets targets) : base(targets)
    {
    }

    public static NInputState Create()
    {
        return new NInputState(GlobalTargets.Everyone);
    }

    public static NInputState Create(GlobalTargets targets)
    {
        return new NInputState(targets);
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
