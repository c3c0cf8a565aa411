/*
 * A Bolt global event holding a seat index and a 3D ragdoll force; listeners get it through
 * OnEvent when Dispatch runs.
 */
using Bolt;
using UnityEngine;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (NetworkedGooberEvents receives it).
/// </summary>
public class PlayerDieEvent : Bolt.Event
{
    public int onlineIndex { get; set; }
    public Vector3 ragdollForce { get; set; }

    private PlayerDieEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// No argument means GlobalTargets.Everyone.
    /// </summary>
    public static PlayerDieEvent Create()
    {
        return new PlayerDieEvent(GlobalTargets.Everyone);
    }

    public static PlayerDieEvent Create(GlobalTargets targets)
    {
        return new PlayerDieEvent(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // The cast fails for other listener types, which then see nothing.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
