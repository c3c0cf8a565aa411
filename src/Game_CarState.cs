/*
 * Carries a car entity with its position, rotation and velocity as one Bolt global event; Create
 * addresses everyone unless targets are given, and each receiving listener gets it through
 * Dispatch.
 */
using Bolt;
using UnityEngine;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Game_CarState : Bolt.Event
{
    public BoltEntity entity { get; set; }
    public Vector3 position { get; set; }
    public Quaternion rotation { get; set; }
    public Vector3 velocity { get; set; }

    private Game_CarState(GlobalTargets targets) : base(targets)
    {
    }

    public static Game_CarState Create()
    {
        return new Game_CarState(GlobalTargets.Everyone);
    }

    public static Game_CarState Create(GlobalTargets targets)
    {
        return new Game_CarState(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // A listener of any other kind gives null here and is skipped, so only a
        // GlobalEventListener sees the car state.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
