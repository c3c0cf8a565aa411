using UnityEngine;

/// <summary>
/// The adventure player camera: like CameraFollower, but while the goober is down it stays with
/// the ragdoll's body (ragdollTarget) instead of the goober's root.
/// </summary>
public class CameraFollower_Adventure : CameraFollower
{
    public Transform ragdollTarget;

    protected override Transform FollowTarget()
    {
        if (ragdollTarget != null && TargetIsDown())
        {
            return ragdollTarget;
        }
        return target;
    }
}
