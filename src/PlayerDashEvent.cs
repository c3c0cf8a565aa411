/*
 * A Bolt global event with a seat index and a 2D dash direction, built only through its Create
 * methods and handed to listeners by Dispatch.
 */
using Bolt;
using UnityEngine;

/// <summary>
/// Bolt global event generated from the project's Bolt assets.
/// </summary>
public class PlayerDashEvent : Bolt.Event
{
    public int onlineIndex { get; set; }
    public Vector2 direction { get; set; }

    private PlayerDashEvent(GlobalTargets targets) : base(targets)
    {
    }

    /// <summary>
    /// The private constructor forces callers through Create, and this overload addresses
    /// GlobalTargets.Everyone.
    /// </summary>
    public static PlayerDashEvent Create()
    {
        return new PlayerDashEvent(GlobalTargets.Everyone);
    }

    public static PlayerDashEvent Create(GlobalTargets targets)
    {
        return new PlayerDashEvent(targets);
    }

    protected override void Dispatch(GlobalEventListenerBase listener)
    {
        // Other listener types get nothing.
        GlobalEventListener receiver = listener as GlobalEventListener;
        if (receiver != null)
        {
            receiver.OnEvent(this);
        }
    }
}
