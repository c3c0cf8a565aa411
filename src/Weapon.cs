using UnityEngine;

/// <summary>
/// A weapon a goober carries in its hand: its kind (e.g. "Bat"), the seat and goober using it, the
/// local offset in the hand, and its measured swing velocity.
/// </summary>
public class Weapon : MonoBehaviour
{
    public string weapon;
    public int owner = -1;
    public NetworkedGooberController user;
    public Vector3 attachLocalPosition;
    public Vector3 velocity;
    public float velocityScale = 1f;

    private Vector3 lastPosition;
    private bool hasLastPosition;

    void LateUpdate()
    {
        Vector3 position = transform.position;
        if (hasLastPosition && Time.deltaTime > 0f)
        {
            velocity = (position - lastPosition) / Time.deltaTime;
        }
        lastPosition = position;
        hasLastPosition = true;
    }

    /// <summary>
    /// What the weapon hits goes to the controller of the goober holding it, which decides what the hit does (a bat
    /// mid-swing knocks a goober down or knocks candy out of a piñata).
    /// </summary>
    void OnCollisionEnter(Collision other)
    {
        PhysicalCharacterController holder = GetComponentInParent<PhysicalCharacterController>();
        if (holder != null)
        {
            holder.ProcessCollisionEvent(other);
        }
    }
}
