using UnityEngine;

/// <summary>
/// Makes a loose animal (a chicken) run from goobers: while one is within avoidRadius it runs away
/// and timer is kept at avoidTime; timer then runs down, and at 0 or below the animal is calm.
/// It does nothing while held.
/// </summary>
public class AvoidController : MonoBehaviour
{
    public float timer;
    public float avoidRadius = 4f;
    public float avoidTime = 1f;
    public float runSpeed = 6f;

    void FixedUpdate()
    {
        timer -= Time.fixedDeltaTime;

        HoldableObject holdable = GetComponent<HoldableObject>();
        Rigidbody body = GetComponent<Rigidbody>();
        if (body == null || body.isKinematic || (holdable != null && holdable.holder != null))
        {
            return;
        }

        Vector3 away = Vector3.zero;
        foreach (GameObject goober in GameManagerBase.instance.characters)
        {
            if (goober == null)
            {
                continue;
            }
            Vector3 d = transform.position - goober.transform.position;
            d.y = 0f;
            if (d.magnitude < avoidRadius)
            {
                away += d.normalized;
            }
        }

        if (away != Vector3.zero)
        {
            timer = avoidTime;
            Vector3 run = away.normalized * runSpeed;
            body.velocity = new Vector3(run.x, body.velocity.y, run.z);
            transform.rotation = Quaternion.LookRotation(away.normalized);
        }
    }
}
