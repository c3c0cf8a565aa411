/*
 * Moves a Rigidbody along a timed list of waypoints, but only while a Bolt session runs and is not
 * shutting down. Each FixedUpdate advances currentTime, or derives it from Bolt server time, and
 * wraps it at the loop length. It then hands the bracketing segment to Move, which interpolates
 * the position. Start must run first, because it caches the loop length, the start offset and the
 * Rigidbody.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlatformMovement : MonoBehaviour
{
    public List<MovementSequenceElement> waypoints = new List<MovementSequenceElement>();
    public bool loop = true;
    public float timeScale = 1.0f;
    public float currentTime;
    public float totalLoopTime;
    public bool offsetByServerTime = false;
    public float startOffset;
    public bool rotateTowardsMove = false;

    public float serverTimeOffset;

    public Rigidbody rb;
    // Use this for initialization
    void Start()
    {
        // The loop length is the last waypoint's time, so waypoint times must ascend. An empty
        // list throws here.
        totalLoopTime = waypoints[waypoints.Count - 1].time;
        startOffset = currentTime / timeScale;
        rb = GetComponent<Rigidbody>();

    }

    // Update is called once per frame
    void Update()
    {

    }
    void FixedUpdate()
    {

        if (NetworkCallbacks.isShuttingDown)
        {
            return;
        }

        if (!BoltNetwork.isRunning)
        {
            return;
        }

        float dt = Time.fixedDeltaTime;
       
        currentTime += dt * timeScale;

       
        
        if (offsetByServerTime)
        {
            // Overrides the local accumulation above, so peers share positions. For example,
            // serverTime 12, startOffset 2, serverTimeOffset 4 and timeScale 1 give 10.
            currentTime = ((BoltNetwork.serverTime) + (startOffset) - serverTimeOffset) * timeScale;

        }

        if (currentTime > totalLoopTime)
        {
            // For example, a loop of 8 wraps a time of 9.5 to 1.5.
            currentTime = currentTime % totalLoopTime;
        }

        for (int i = 0; i < waypoints.Count - 1; i++)
        {
            // Because the comparisons are strict, a time exactly on a waypoint moves nothing this
            // step.
            if (currentTime > waypoints[i].time && currentTime < waypoints[i + 1].time)
            {

                Move(i);
                break;
            }
        }

    }

    public void Move(int index)
    {
        float nextTime = waypoints[index + 1].time;
        float prevTime = waypoints[index].time;
        float tmpTime = nextTime - prevTime;
        // For example, waypoints at 2 and 6 with currentTime 3 give a fraction of 0.25.
        float currTimePerc = (currentTime - prevTime) / tmpTime;
        Vector3 posValue = Vector3.Lerp(waypoints[index].transform.position, waypoints[index + 1].transform.position, currTimePerc);
        Vector3 dir = (posValue - rb.transform.position).normalized;
        rb.MovePosition(posValue);
        if (rotateTowardsMove)
        {
            
            // Turns 5% toward the movement direction each step.
            Quaternion a = Quaternion.Slerp(rb.transform.rotation, Quaternion.LookRotation(dir), 0.05f);
            rb.MoveRotation(a);
        }
    }

    public void OnDrawGizmos()
    {
        for (int n = 0; n < waypoints.Count; n++)
        {
            // Drawing is skipped if any waypoint or its transform is missing.
            if (waypoints[n] == null || waypoints[n].transform == null)
            {
                return;
            }
        }

        Gizmos.color = Color.red;
        for (int i = 0; i < waypoints.Count; i++)
        {
            Gizmos.DrawSphere(waypoints[i].transform.position, 0.25f);
            if (i + 1 < waypoints.Count)
            {
                Gizmos.DrawLine(waypoints[i].transform.position, waypoints[i + 1].transform.position);
            }
        }
    }
}
