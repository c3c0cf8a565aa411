using Bolt;
using UnityEngine;

/// <summary>
/// Bolt global event generated from the project's Bolt assets (no listener in src receives it).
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
}
