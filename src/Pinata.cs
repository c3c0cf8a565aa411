/*
 * A pinata that spawns candy when DropCandy is called. Each call bursts particles and launches a
 * random candy prefab from the pinata's position with the pinata's motion plus a random upward
 * kick. Update keeps particles emitting until a timer, refilled by each drop, runs out.
 */
using System.Collections.Generic;
using UnityEngine;
using Chronos;

public class Pinata : MonoBehaviour
{
    public ParticleSystem particles;
    public List<GameObject> candy = new List<GameObject>();

    private float particleTimer;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // The timer counts down by the deltaTime of the Chronos clock named "Global Time".
        particleTimer -= Timekeeper.instance.Clock("Global Time").deltaTime;
        if (particleTimer <= 0)
        {
            particles.enableEmission = false;
        }
        else
        {
            particles.enableEmission = true;
        }
    }

    public void DropCandy()
    {
        // Emission therefore lasts between 3 and 6 seconds after each drop.
        particleTimer = 3 + Random.Range(0.0f, 3.0f);
        particles.Emit(25);
        Rigidbody candyRB = Instantiate(candy[Random.Range(0, candy.Count)]).GetComponent<Rigidbody>();
        candyRB.velocity = GetComponent<Rigidbody>().velocity;
        candyRB.angularVelocity = GetComponent<Rigidbody>().angularVelocity;
        candyRB.transform.position = transform.position;
        Vector3 vel = candyRB.velocity;
        vel.y += Random.value * 10;
        candyRB.velocity = vel;
        // Stops the new candy from colliding with the pinata it spawns inside.
        Physics.IgnoreCollision(GetComponent<Collider>(),candyRB.GetComponent<Collider>());
    }
}
