/*
 * On a fast enough collision, swaps this object for its shattered version, gives every piece this
 * object's velocity, and then destroys this object.
 */
using UnityEngine;

public class ShatterOnImpact : MonoBehaviour
{
    public  GameObject shatteredObject;
    public  Vector3 velocityThreshold;
    
	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void OnCollisionEnter(Collision c)
    {
        // Unity still sends collision messages to disabled components, so this check is what
        // switches shattering off.
        if( this.enabled == false )
        {
            return;
        }

        Vector3 velocity = GetComponent<Chronos.Timeline>().rigidbody.velocity;
        Debug.Log("Shattered object velocity: " + velocity);

        // One axis beyond its threshold is enough: with threshold (2, 2, 2), a velocity of (0, -3,
        // 1) shatters because of y.
        if( velocity.x < -velocityThreshold.x || velocity.y < -velocityThreshold.y || velocity.z < -velocityThreshold.z ||  
            velocity.x >  velocityThreshold.x || velocity.y >  velocityThreshold.y || velocity.z >  velocityThreshold.z )
        {
            shatteredObject.SetActive(true);
            // Detached children survive the Destroy below.
            transform.DetachChildren();

            Rigidbody[] rigidbodies = shatteredObject.GetComponentsInChildren<Rigidbody>();
            for (int i = 0; i < rigidbodies.Length; i ++)
            {

                rigidbodies[i].velocity = velocity;
            }
            Destroy(gameObject);
        }
    }
}
