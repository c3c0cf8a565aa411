/*
 * Spins the object every frame about axis by speed × speedScale degrees per second of the Chronos
 * "Global Time" clock, in either local or world space, and draws the axis as a debug ray.
 */
using UnityEngine;
using Chronos;
public class ConstantRotate : MonoBehaviour
{

    public bool localRotation;
    public Vector3 axis = new Vector3();
    public float speed = 1.0f;
    public float speedScale = 1.0f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Debug.DrawRay(transform.position, axis);
        if (localRotation)
        {
            // Multiplying on the left applies this frame's step about axis in the parent's frame.
            transform.localRotation = Quaternion.AngleAxis(speed * speedScale * Timekeeper.instance.Clock("Global Time").deltaTime, axis) * transform.localRotation;
        }
        else
        {
            transform.rotation = Quaternion.AngleAxis(speed * speedScale * Timekeeper.instance.Clock("Global Time").deltaTime, axis) * transform.rotation;
        }
    }
}
