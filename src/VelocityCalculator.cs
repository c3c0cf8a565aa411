using UnityEngine;

/// <summary>
/// Measures how fast this object moves (by position change over each physics step), for objects
/// moved by animation or scripts rather than by a rigidbody. Hits scale their push by
/// velocityMultiplier.
/// </summary>
public class VelocityCalculator : MonoBehaviour
{
    public Vector3 velocity;
    public float velocityMultiplier = 1f;

    private Vector3 lastPosition;
    private bool hasLastPosition;

    void FixedUpdate()
    {
        Vector3 position = transform.position;
        if (hasLastPosition && Time.fixedDeltaTime > 0f)
        {
            velocity = (position - lastPosition) / Time.fixedDeltaTime;
        }
        lastPosition = position;
        hasLastPosition = true;
    }
}
