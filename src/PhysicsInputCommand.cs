using Bolt;
using UnityEngine;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (NetworkCallbacks stores it on the ball it steers).
/// </summary>
public class PhysicsInputCommand : Bolt.Event
{
    public int onlineIndex { get; set; }
    public int frame { get; set; }
    public Vector2 inputDir { get; set; }
    public bool dash { get; set; }

    private PhysicsInputCommand(GlobalTargets targets) : base(targets)
    {
    }

    public static PhysicsInputCommand Create()
    {
        return new PhysicsInputCommand(GlobalTargets.Everyone);
    }

    public static PhysicsInputCommand Create(GlobalTargets targets)
    {
        return new PhysicsInputCommand(targets);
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
