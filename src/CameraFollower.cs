using UnityEngine;

/// <summary>
/// A split-screen player camera that follows its goober from offset, turned with the goober's
/// heading and pitched by lookAngle (degrees, positive looks up). While the goober is down
/// (ragdolling or dead) and doOverheadRagdollView is set, it looks straight down from above.
/// </summary>
public class CameraFollower : MonoBehaviour
{
    public Transform target;
    public int playerNum;
    public Canvas canvas;
    public float lookAngle;
    public bool doOverheadRagdollView = true;

    public Vector3 offset = new Vector3(0f, 1.6f, 0f);
    public float overheadHeight = 12f;
    public float followSpeed = 10f;

    private bool snap = true;

    /// <summary>
    /// Levels the view and jumps to the goober on the next frame.
    /// </summary>
    public void Respawn()
    {
        lookAngle = 0f;
        snap = true;
    }

    void LateUpdate()
    {
        if (target == null)
        {
            return;
        }

        Transform follow = FollowTarget();
        Vector3 position;
        Quaternion rotation;
        if (doOverheadRagdollView && TargetIsDown())
        {
            position = follow.position + Vector3.up * overheadHeight;
            rotation = Quaternion.LookRotation(Vector3.down, target.forward);
        }
        else
        {
            rotation = Quaternion.Euler(-lookAngle, target.eulerAngles.y, 0f);
            position = follow.position + rotation * offset;
        }

        float t = snap ? 1f : Mathf.Clamp01(followSpeed * Time.deltaTime);
        transform.position = Vector3.Lerp(transform.position, position, t);
        transform.rotation = Quaternion.Slerp(transform.rotation, rotation, t);
        snap = false;
    }

    /// <summary>
    /// The transform the camera stays with; the goober itself here.
    /// </summary>
    protected virtual Transform FollowTarget()
    {
        return target;
    }

    protected bool TargetIsDown()
    {
        CharacterControllerBase physical = target.GetComponent<CharacterControllerBase>();
        if (physical != null)
        {
            return physical.ragdolling || physical.dead;
        }
        NetworkedGooberController goober = target.GetComponent<NetworkedGooberController>();
        if (goober != null)
        {
            return goober.ragdolling || goober.dead;
        }
        NetworkedGooberAdventureController adventurer = target.GetComponent<NetworkedGooberAdventureController>();
        if (adventurer != null)
        {
            return adventurer.ragdolling || adventurer.dead;
        }
        return false;
    }
}
