/*
 * Runs a mood timer on every peer each frame, using the Chronos "Global Time" clock. Then, only on
 * the attached owner, it picks the closest goober in GameManagerBase.instance.characters, steps
 * the ghost toward it and turns it to face that way on the horizontal plane. Detached plays the
 * ghost's death sound on each peer where the entity detaches.
 */
using UnityEngine;

/// <summary>
/// An adventure ghost. Its owner floats it toward the nearest goober. Each peer keeps its own
/// anger cycle (angry for angryTime, then calm for calmTime); only a calm ghost can be struck down.
/// </summary>
public class GhostBehaviour : Bolt.EntityBehaviour
{
    public bool localIsAngry;
    public float speed = 3f;
    public float calmTime = 4f;
    public float angryTime = 2f;

    private float moodTimer;

    void Start()
    {
        // A random first phase length, such as 2.7 s when calmTime is 4, keeps ghosts that spawn
        // together from changing mood in step.
        moodTimer = Random.Range(0f, calmTime);
    }

    void Update()
    {
        float dt = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;

        moodTimer -= dt;
        if (moodTimer <= 0f)
        {
            localIsAngry = !localIsAngry;
            moodTimer = localIsAngry ? angryTime : calmTime;
        }

        // Mood changes above this check, so peers that don't own the ghost still run their own
        // cycle.
        if (entity == null || !entity.isAttached || !entity.isOwner)
        {
            return;
        }

        Transform nearest = null;
        float nearestDistance = float.MaxValue;
        foreach (GameObject goober in GameManagerBase.instance.characters)
        {
            if (goober == null)
            {
                continue;
            }
            float d = Vector3.Distance(goober.transform.position, transform.position);
            if (d < nearestDistance)
            {
                nearestDistance = d;
                nearest = goober.transform;
            }
        }
        if (nearest != null && nearestDistance > 0.1f)
        {
            Vector3 toward = (nearest.position - transform.position).normalized;
            // Mathf.Min stops the ghost overshooting. With speed 3 and a 0.1 s frame the step is
            // 0.3, so a goober 0.2 away is reached exactly.
            transform.position += toward * Mathf.Min(speed * dt, nearestDistance);
            // Only yaw is set. A goober straight above or below gives a zero flat vector, and that
            // case leaves the rotation unchanged.
            Vector3 flat = new Vector3(toward.x, 0f, toward.z);
            if (flat != Vector3.zero)
            {
                transform.rotation = Quaternion.LookRotation(flat);
            }
        }
    }

    public override void Detached()
    {
        base.Detached();
        AudioManager.instance.PlayGhostDieFake3D(transform);
    }
}
