/*
 * A Bolt global event bundling a seat index, a 3D force and a vfx flag; Create builds it and
 * Dispatch routes it to OnEvent.
 */
using Bolt;
using UnityEngine;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (NetworkedGooberEvents receives it).
/// </summary>
public class PlayerRagdollEvent : Bolt.Event
{
    public int onlineIndex { get; set; }
    public Vector3 force { get; set; }
    public bool vfx { get; set; }

    private PlayerRagdollEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// With no argument the targets are GlobalTargets.Everyone.
    /// </summary>
    public static PlayerRagdollEvent Create()
    {
        return new PlayerRagdollEvent(GlobalTargets.Everyone);
    }

    public static PlayerRagdollEvent Create(GlobalTargets targets)
    {
        return new PlayerRagdollEvent(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // Listeners of other types are passed over.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
