/*
 * A Bolt global event with a seat index and a 3D position, created only through Create and
 * dispatched to OnEvent.
 */
using Bolt;
using UnityEngine;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class Player_GauntletRespawnEvent : Bolt.Event
{
    public int onlineIndex { get; set; }
    public Vector3 position { get; set; }

    private Player_GauntletRespawnEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// Targets default to GlobalTargets.Everyone when none are given.
    /// </summary>
    public static Player_GauntletRespawnEvent Create()
    {
        return new Player_GauntletRespawnEvent(GlobalTargets.Everyone);
    }

    public static Player_GauntletRespawnEvent Create(GlobalTargets targets)
    {
        return new Player_GauntletRespawnEvent(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // The cast filters out listeners that are not GlobalEventListener, so they see nothing.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
