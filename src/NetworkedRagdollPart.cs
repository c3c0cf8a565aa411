using Bolt;
using UnityEngine;

/// <summary>
/// Bolt object for one ragdoll muscle of a goober state (ragdoll[]), generated from the project's Bolt assets.
/// </summary>
public class NetworkedRagdollPart : NetworkObject
{
    private Vector3 _position;
    private Quaternion _rotation = Quaternion.identity;
    private Vector3 _velocity;

    public Vector3 position
    {
        get { return _position; }
        set { Set(ref _position, value, "position"); }
    }

    public Quaternion rotation
    {
        get { return _rotation; }
        set { Set(ref _rotation, value, "rotation"); }
    }

    public Vector3 velocity
    {
        get { return _velocity; }
        set { Set(ref _velocity, value, "velocity"); }
    }
}
