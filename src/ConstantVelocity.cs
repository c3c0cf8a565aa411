/*
 * Overwrites the Rigidbody's velocity with a fixed vector on every physics step until a collision
 * stays in contact; that sets disabled, and nothing in this class clears it.
 */
using UnityEngine;

public class ConstantVelocity : MonoBehaviour
{
    public Rigidbody rb;
    public Vector3 velocity;
    public float backForce;

    public bool disabled;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        if (!disabled)
        {
            rb.velocity = velocity;
        }
    }

    public void OnCollisionStay()
    {
        disabled = true;
    }
}
